using UnityEngine;

/// <summary>
/// The menu models, one per fighter index; only the displayed one is shown.
/// </summary>
public class MenuFighters : MonoBehaviour {

	private static MenuFighters _instance;

	public GameObject[] fighters;

	public static MenuFighters Instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<MenuFighters> ();
			}
			return _instance;
		}
	}

	public void ShowFighter(int id) {
		for (int i = 0; i < fighters.Length; i++) {
			fighters[i].SetActive (i == id);
		}
	}
}
