/*
 * Keeps a loading overlay until both the load callback and the cloud-loaded event have fired, or
 * until maxTimeToLoad seconds pass, then destroys its object; OnDestroy removes both listeners so
 * neither callback outlives it.
 */
using UnityEngine;

using BraroLia;
using EVLATO;

public class CanvasLoading : MonoBehaviour
{
	public float maxTimeToLoad;

	float timer;
	bool loadFlag;
	bool cloudFlag;

	// Use this for initialization
	void Start ()
	{
		GBNHZinit.AddOnLoadListener (OnLoad);
		LANRIDOREventManager.AddEventListener (LANRIDOREvent.CLOUD_LOADED, OnCloudLoad);
	}
	
	// Update is called once per frame
	void Update ()
	{
		timer += Time.deltaTime;
		if ((loadFlag && cloudFlag) || timer > maxTimeToLoad) {
			Destroy (gameObject);
		}
	}

	void OnDestroy()
	{
		GBNHZinit.RemoveOnLoadListener (OnLoad);
		LANRIDOREventManager.RemoveEventListener (LANRIDOREvent.CLOUD_LOADED, OnCloudLoad);
	}

	/// <summary>
	/// The ok value is ignored, so a failed load also counts as done.
	/// </summary>
	private void OnLoad(bool ok)
	{
		loadFlag = true;
	}

	private void OnCloudLoad()
	{
		cloudFlag = true;
	}
}
