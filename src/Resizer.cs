/*
 * Scales the x position of each listed object by screen aspect over design aspect, keeping y and
 * z. It uses the positions captured in Awake, and pressing U reapplies it.
 */
using UnityEngine;

public class Resizer : MonoBehaviour {
	public GameObject[] btn;
	private Vector3[] startPositions;
	
	public float w = 4;
	public float h = 3;
	private float designAspect = 1;
	private float screenWidth;
	private float screenHeight;
	private float screenAspect;
		
	public void ResizeGUI () {
		designAspect = w / h;
		screenWidth = Screen.width;
		screenHeight = Screen.height;
		screenAspect = screenWidth / screenHeight;
		// Scaling the stored start positions means repeated calls don't compound. At 16:9 against
		// 4:3 the factor is about 1.78/1.33 ≈ 1.33, so x = 3 becomes 4.
		for (var i = 0; i < btn.Length; i++) {
			(btn[i].transform.position) = new Vector3 (startPositions[i].x * screenAspect / designAspect, startPositions[i].y, startPositions[i].z);
		}
	}
	
	public void Awake () {
		startPositions = new Vector3[btn.Length];
		for (var i = 0; i < btn.Length; i++) {
			startPositions[i] = btn[i].transform.position;
		}
		ResizeGUI();
	}
	
	public void Update () {
		if (Input.GetKeyDown(KeyCode.U)) {
			ResizeGUI();
		}
	}
}
