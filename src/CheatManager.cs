using UnityEngine;

public class CheatManager : MonoBehaviour
{
	public GameObject[] btnsCheat;

	// Use this for initialization
	void OnEnable ()
	{
		//just for safety
		foreach (GameObject obj in btnsCheat) {
			obj.SetActive (false);
		}
	}

	//---------- Button Event ----------
	public void CheatReset() {
		MainManager.Instance.CheatReset ();
	}

	public void CheatMoney() {
		MainManager.Instance.CheatMoney ();
	}
}
