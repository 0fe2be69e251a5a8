/*
 * Keeps one child ImageSwitcher showing its alternate sprite. Enabling selects normal, and
 * SwitchTo resets all of them to defaults before switching the target.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MainSwitcher : MonoBehaviour {

	List<ImageSwitcher> switchers;
	public ImageSwitcher normal;

	void OnEnable()
	{
        if(switchers == null)
		    switchers = GetComponentsInChildren<ImageSwitcher> ().ToList ();
        SwitchTo(normal);
	}

	public void SwitchTo(ImageSwitcher target)
	{
		switchers.ForEach (i => i.Default ());
		switchers.First (p => p == target).Switch ();
	}
}
