/*
 * Plays the location ambient sound at this volume while enabled and stops it when disabled, only
 * if the sound manager is ready.
 */
using UnityEngine;

public class AmbientSeaSound : MonoBehaviour {
	public float volume;

	private void OnEnable () {
		if (SoundManager.Instance.ready) SoundManager.Instance.PlaySoundIfNotPlaying(SoundManager.Instance.locationAmbient, volume);
	}

	private void OnDisable () {
		if (SoundManager.Instance.ready) SoundManager.Instance.StopSound(SoundManager.Instance.locationAmbient);
	}
}
