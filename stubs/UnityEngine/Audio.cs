// Stand-in for UnityEngine (audio): not the package itself; only the members this project calls.
// Nothing is heard. An AudioSource records every clip it starts in StandInPlayed (host-readable)
// and counts as playing for the clip's length (unscaled time; looping clips until Stop).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        // Seconds.
        public float length;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.length = frequency > 0 ? (float)lengthSamples / frequency : 0f;
            return clip;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;

        // Host-readable: every clip started by Play or PlayOneShot, oldest first.
        public List<AudioClip> StandInPlayed = new List<AudioClip>();

        private bool clipPlaying;
        private float clipStart;
        private float oneShotsEnd = float.NegativeInfinity;

        public bool isPlaying
        {
            get
            {
                float now = Time.realtimeSinceStartup;
                bool main = clipPlaying && clip != null && (loop || now - clipStart < Duration(clip));
                return main || now < oneShotsEnd;
            }
        }

        public void Play()
        {
            if (!CanPlay() || clip == null)
            {
                return;
            }
            clipPlaying = true;
            clipStart = Time.realtimeSinceStartup;
            StandInPlayed.Add(clip);
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (!CanPlay() || clip == null)
            {
                return;
            }
            oneShotsEnd = Math.Max(oneShotsEnd, Time.realtimeSinceStartup + Duration(clip));
            StandInPlayed.Add(clip);
        }

        // Stops the clip and any one-shots.
        public void Stop()
        {
            clipPlaying = false;
            oneShotsEnd = float.NegativeInfinity;
        }

        // The engine refuses to play a disabled source.
        private bool CanPlay()
        {
            return enabled && gameObject.activeInHierarchy;
        }

        private float Duration(AudioClip c)
        {
            float p = Math.Abs(pitch);
            return p > 0f ? c.length / p : float.PositiveInfinity;
        }
    }
}
