using UnityEngine;

/// <summary>
/// Plays the one-shot sound effects of every scene; persists across scenes.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SoundFXController : MonoBehaviour
{
    public static SoundFXController s;

    public AudioSource source;

    private void Awake()
    {
        if (s == null)
        {
            DontDestroyOnLoad(gameObject);
            s = this;
        }
        else if (s != this)
        {
            Destroy(gameObject);
            return;
        }
        source = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Plays clip once over whatever is playing; a missing clip plays nothing.
    /// </summary>
    public void PlaySound(AudioClip clip)
    {
        if (clip == null)
        {
            return;
        }
        source.PlayOneShot(clip);
    }

    /// <summary>
    /// Stops every effect still playing (before an ad, or when the credits panel closes).
    /// </summary>
    public void StopSounds()
    {
        source.Stop();
    }
}
