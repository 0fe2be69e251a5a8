/*
 * Places the camera at the PlayerFollow offset pose, swings it back 80 degrees around a tilted
 * axis through a point half a step behind the origin, then turns it forward by speed times
 * deltaTime each frame and notifies BattleManager once the full 80 degrees are covered.
 */
using UnityEngine;

public class CameraIntro : MonoBehaviour
{
	Vector3 center;
	Vector3 axis;

	float progress;
	public float speed;

	void OnEnable()
	{
		var pf = GetComponent<PlayerFollow> ();
		transform.position = pf.offsetPos;
		transform.rotation = Quaternion.Euler (pf.offsetRot);


		center = new Vector3 (0, pf.offsetPos.y - 0.5f, - BattleManager.Instance.stepDistance / 2);
		axis = new Vector3 (0, 1, - Mathf.Tan(Mathf.Deg2Rad * pf.offsetRot.x));
		transform.RotateAround (center, axis, -80);
		progress = 0;
	}

	void Update()
	{
		float angle = speed * Time.deltaTime;
		progress += angle;
		if (progress > 80) {
			// Trims the overshoot so the total is exactly 80: if progress goes from 78 to 83 with
			// an angle of 5, only 2 degrees are applied.
			angle -= (progress - 80);
			transform.RotateAround (center, axis, angle);
			enabled = false;
			BattleManager.Instance.FinishIntroCamera ();
		} else {
			transform.RotateAround (center, axis, angle);
		}	
	}
}
