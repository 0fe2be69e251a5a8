/*
 * Pins this object to the player's position plus offsetPos, with a fixed Euler rotation that
 * ignores the player's own rotation; disables itself once player is null.
 */
using UnityEngine;

public class PlayerFollow : MonoBehaviour {

	public Transform player;
	public Vector3 offsetPos;
	public Vector3 offsetRot;

	// Use this for initialization
	void OnEnable () {

		if (player == null) {

			this.enabled = false;
			return;
		}

		transform.position = player.position + offsetPos;
		transform.rotation = Quaternion.Euler(offsetRot);
	}
	
	// Update is called once per frame
	void LateUpdate () {

		if (player == null) {

			this.enabled = false;
			return;
		}

		// LateUpdate runs after every Update, so this frame's player movement is already applied.
		transform.position = player.position + offsetPos;
		transform.rotation = Quaternion.Euler(offsetRot);

	}

}
