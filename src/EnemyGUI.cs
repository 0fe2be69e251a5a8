/*
 * Shows the one stance image that matches the given stance and hides the other two.
 */
using UnityEngine;

public class EnemyGUI : MonoBehaviour {
	public GameObject imgStanceUpper, imgStanceNormal, imgStanceLower;

	/// <summary>
	/// A stance value other than these three hides all of the images.
	/// </summary>
	public void ShowStance(StanceType stance) {
		imgStanceUpper.SetActive (stance == StanceType.Upper);
		imgStanceNormal.SetActive (stance == StanceType.Normal);
		imgStanceLower.SetActive (stance == StanceType.Lower);
	}
}
