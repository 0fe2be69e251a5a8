/*
 * Shows or hides a sword and its trail and fires spark and blood effects; the trail starts hidden
 * on each enable.
 */
using UnityEngine;

public class BattleEffects : MonoBehaviour {

	public GameObject sword;
	public GameObject trail;
	public ParticleSystem sparks;
	public BloodEmitter littleBlood;
	public BloodEmitter lotOfBlood;

	void OnEnable() {
		SetTrail(false);
	}

	public void SetTrail(bool status) {
		trail.SetActive(status);
	}

	public void HideSword() {
		sword.SetActive(false);
	}

	public void EquipSword() {
		sword.SetActive(true);
	}

	public void EmitSparks() {
		// Stopping a running burst first makes each call restart the sparks.
		if (sparks.isPlaying) {
			sparks.Stop ();
		}
		sparks.Play ();
	}

	public void EmitLittleBlood() {
		littleBlood.Emit ();
	}

	public void EmitLotOfBlood () {
		lotOfBlood.Emit ();
	}

}
