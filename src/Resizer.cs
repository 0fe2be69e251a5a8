using UnityEngine;

public class Resizer : MonoBehaviour {
	public GameObject[] btn;
	private Vector3[] vbtn;
	
	public float w = 4;
	public float h = 3;
	private float k = 1;
	private float cw;
	private float ch;
	private float ck;
		
	public void ResizeGUI () {
		k = w / h;
		cw = Screen.width;
		ch = Screen.height;
		// Shifts x by actual aspect over design aspect, e.g. 16:9 against 4:3 scales x by 1.333.
		// Only x changes.
		ck = cw / ch;
		for (var i = 0; i < btn.Length; i++) {
			(btn[i].transform.position) = new Vector3 (vbtn[i].x * ck / k, vbtn[i].y, vbtn[i].z);
		}
	}
	
	public void Awake () {
		// Caches the starting positions so repeated resizes scale from the originals rather than
		// compounding.
		vbtn = new Vector3[btn.Length];
		for (var i = 0; i < btn.Length; i++) {
			vbtn[i] = btn[i].transform.position;
		}
		ResizeGUI();
	}
	
	public void Update () {
		if (Input.GetKeyDown(KeyCode.U)) {
			ResizeGUI();
		}
	}
}
