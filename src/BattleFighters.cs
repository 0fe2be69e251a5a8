/*
 * Spawns the player and AI fighters under this object, copies each marker's local pose onto them
 * and attaches that side's controller component.
 */
using UnityEngine;

public class BattleFighters : MonoBehaviour {

	private static BattleFighters _instance;

	public Transform posP1;
	public Transform posAI;

	public static BattleFighters Instance { 
		get {
			// The scene is searched on first use and the result is cached; it is searched again
			// while none is found.
			if (_instance == null) {
				_instance = FindObjectOfType<BattleFighters> ();
			}
			return _instance;
		}
	}

	public void CreatePlayer(GameObject prefab) {
		GameObject p1 = Instantiate (prefab, transform, false);
		p1.transform.localPosition = posP1.localPosition;
		p1.transform.localRotation = posP1.localRotation;
		p1.AddComponent<BattleP1> ();
	}

	public void CreateAI(GameObject prefab) {
		GameObject ai = Instantiate (prefab, transform, false);
		ai.transform.localPosition = posAI.localPosition;
		ai.transform.localRotation = posAI.localRotation;
		ai.AddComponent<BattleAI> ();
	}
}
