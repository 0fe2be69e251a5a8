/*
 * Cycles this Text through texts, showing the next entry every delta seconds of unscaled time and
 * wrapping back to the first.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingAnim : MonoBehaviour {
	public string[] texts;
	private float nextTime;
	private int i;
	private Text txt;
	public float delta = 0.5f;
	
	private void Awake () {
		txt = GetComponent<Text>();
		// texts must hold at least one entry, or this index throws.
		txt.text = texts[i];
		nextTime = Time.unscaledTime + delta;
	}
	
	private void Update () {
		if (nextTime < Time.unscaledTime) {
			i = (i + 1) % texts.Length;
			txt.text = texts[i];
			nextTime = Time.unscaledTime + delta;
		}
	}
}
