using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The reward button: a click shows the loading mark and starts a GBNHZshowReward, which ends the
/// loading and invokes onShow.
/// </summary>
public class GBNHZbtnReward : MonoBehaviour {

	public GameObject loading;
	public UnityEvent onShow;

	public void OnClick() {
		loading.SetActive (true);
		GameObject reward = new GameObject ("GBNHZshowReward");
		reward.AddComponent<GBNHZshowReward> ().btn = gameObject;
	}

	public void EndLoading() {
		loading.SetActive (false);
	}
}
