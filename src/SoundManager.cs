/*
 * Plays clips on a pool of AudioSources taken from this object's direct children, with each call
 * borrowing the first idle source. Music and ambient clips loop, and all other clips play once.
 */
using System.Linq;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	private static SoundManager _instance;
	private System.Collections.Generic.List<AudioSource> sources;
	public float enemyVolume;
	public AudioClip musicMenu;
	public AudioClip musicGame;
	public AudioClip locationAmbient;
	public AudioClip lowHp;
	public AudioClip lowStamina;
	public AudioClip blood;
	public AudioClip[] hit;
	public AudioClip[] miss;
	public AudioClip[] crit;
	public AudioClip[] heavyMale;
	public AudioClip[] heavyFemale;
	public AudioClip[] deathMale;
	public AudioClip[] deathFemale;
	public AudioClip[] block;
	public AudioClip[] hitThroughBlock;

    /// <summary>
    /// The instance is found in the scene on first access, then cached.
    /// </summary>
    public static SoundManager Instance
    {
        get
        {
            if(_instance == null)
                _instance =
                    GameObject.FindObjectOfType<SoundManager>();
            return _instance;
        }
    }

    /// <summary>
    /// Callers can check this before playing, since the pool is built in Awake.
    /// </summary>
    public bool ready { get { return sources != null; } }

    void Awake(){
		// The Where filter drops any child without an AudioSource.
		sources = transform.Cast<Transform>()
			.Select(p =>p.GetComponent<AudioSource>())
			.Where(p => p).ToList();
	}

    public void PlaySoundIfNotPlaying(AudioClip clip, float volume = 1) {
        // The clip is skipped when any source is already playing it, so a looping track is not
        // stacked twice.
        if (sources.Exists(p => p.isPlaying && p.clip == clip)) return;
        // First throws if every source in the pool is busy.
        var source = sources.First(p => !p.isPlaying);

        source.loop = clip == musicMenu
                      || clip == musicGame
                      || clip == locationAmbient;
        source.clip = clip;
        source.volume = volume;
        source.Play();
    }
    public void PlaySound(AudioClip clip, float volume = 1)
    {
        var source = sources.First(p => !p.isPlaying);

        source.loop = clip == musicMenu 
                      || clip == musicGame
                      || clip == locationAmbient;
        source.clip = clip;
        source.volume = volume;
        source.Play();
    }
	public void PlaySound(AudioClip[] clip, float volume = 1)
	{
		var source = sources.First (p => !p.isPlaying);
		source.loop = false;
		// One clip is picked at random by sorting on random keys, so the array must not be empty.
		source.clip = clip.OrderBy (random => Random.Range (0f, 1f)).First();
		source.volume = volume;
		source.Play ();
	}

    public void StopSound(AudioClip clip)
    {
        // Only the first source found playing this clip is stopped.
        var source = sources.FirstOrDefault(p => p.isPlaying && p.clip == clip);
        if (source != null)
            source.Stop();
    }
}
