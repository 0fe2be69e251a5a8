using UnityEngine;

/// <summary>
/// A round-win mark: shown once its fighter has won a round.
/// </summary>
public class WinsIndicator : MonoBehaviour {
	public GameObject winMark;

	public void SetDefault() {
		winMark.SetActive (false);
	}

	public void SetWin() {
		winMark.SetActive (true);
	}

	public bool IsWin() {
		return winMark.activeSelf;
	}
}
