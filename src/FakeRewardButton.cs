/*
 * Empty marker component: CopyFakeRewardActive looks for it with FindObjectOfType.
 */
using UnityEngine;

public class FakeRewardButton : MonoBehaviour {
	
}
