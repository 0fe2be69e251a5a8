/*
 * On enable, this object stays active only if an active FakeRewardButton is found in the scene.
 */
using UnityEngine;

public class CopyFakeRewardActive : MonoBehaviour {

	void OnEnable () {
		gameObject.SetActive (FindObjectOfType<FakeRewardButton>());
	}
}
