using System.Collections;
using UnityEngine;

/// <summary>
/// Plays the level music; fades it in when a level scene starts and out when the goal is reached.
/// Persists across scenes.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class MusicController : MonoBehaviour
{
    public static MusicController mu_control;

    public AudioSource source;
    public AudioClip level_music;
    public float music_volume = 1f;
    public float fade_time = 1f;

    private void Awake()
    {
        if (mu_control == null)
        {
            DontDestroyOnLoad(gameObject);
            mu_control = this;
        }
        else if (mu_control != this)
        {
            Destroy(gameObject);
            return;
        }
        source = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Starts the level track from silence and fades it up to music_volume.
    /// </summary>
    public void FadeInLevelMusic()
    {
        StopAllCoroutines();
        source.clip = level_music;
        source.loop = true;
        source.volume = 0f;
        source.Play();
        StartCoroutine(Fade(0f, music_volume, false));
    }

    /// <summary>
    /// Starts the fade-out of the running track; it stops once silent.
    /// </summary>
    public void FadeOutStarter()
    {
        StopAllCoroutines();
        StartCoroutine(Fade(source.volume, 0f, true));
    }

    /// <summary>
    /// Real-time fade, so slow motion or a paused game does not stretch it.
    /// </summary>
    private IEnumerator Fade(float from, float to, bool stopAfter)
    {
        float t = 0f;
        while (t < fade_time)
        {
            t += Time.unscaledDeltaTime;
            source.volume = Mathf.Lerp(from, to, t / fade_time);
            yield return null;
        }
        source.volume = to;
        if (stopAfter)
        {
            source.Stop();
        }
    }
}
