// Stand-in for UnityEngine (ParticleSystem): not the package itself; only the members this project calls.
// Nothing is simulated particle by particle. The system keeps when it started playing, when its
// emission stopped and when its last particle dies (emission end + start lifetime), on scaled time.
// Module structs hold a reference to their system, so changing a copy writes through, as in the engine.
using System;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        // Only the number of bursts matters here (a system with bursts emits at its start).
        public struct Burst
        {
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float duration
            {
                get { return system.duration; }
                set { system.Settle(); system.duration = value; }
            }

            public bool loop
            {
                get { return system.looping; }
                set { system.Settle(); system.looping = value; }
            }

            public MinMaxCurve startLifetime
            {
                get { return new MinMaxCurve(system.startLifetime); }
                set { system.Settle(); system.startLifetime = value.constant; }
            }

            public bool playOnAwake
            {
                get { return system.playOnAwake; }
                set { system.playOnAwake = value; }
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                system.Observe();
                this.system = system;
            }

            public bool enabled
            {
                get { return system.emissionEnabled; }
                set { system.Settle(); system.emissionEnabled = value; }
            }

            public MinMaxCurve rateOverTime
            {
                get { return new MinMaxCurve(system.rateOverTime); }
                set { system.Settle(); system.rateOverTime = value.constant; }
            }

            public void SetBursts(Burst[] bursts)
            {
                system.Settle();
                system.bursts = bursts == null ? new Burst[0] : (Burst[])bursts.Clone();
            }
        }

        // Engine defaults for a new system.
        private float duration = 5f;
        private bool looping = true;
        private float startLifetime = 5f;
        private bool playOnAwake = true;
        private bool emissionEnabled = true;
        private float rateOverTime = 10f;
        private Burst[] bursts = new Burst[0];

        // Play state belongs to this instance: a clone (Instantiate) copies the settings above but
        // starts with a fresh state, because `state.owner` is then not the clone.
        private sealed class PlayState
        {
            public ParticleSystem owner;
            public bool seenActive;
            public bool playing;
            public float playStart;
            public float clearedAt = float.NegativeInfinity;
            public float particlesUntil = float.NegativeInfinity;
            // The system's own clock runs on scaled time (Time.time + offset) unless Simulate paused it
            // at pausedAt.
            public float offset;
            public bool paused;
            public float pausedAt;
        }

        private PlayState state;

        // This system's clock.
        private float Now()
        {
            return S.paused ? S.pausedAt : Time.time + S.offset;
        }

        private PlayState S
        {
            get
            {
                if (state == null || !ReferenceEquals(state.owner, this))
                {
                    state = new PlayState { owner = this };
                }
                return state;
            }
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        // Playing until Stop or Simulate (which pauses); a non-looping system also stops once its
        // duration and its particles are over.
        public bool isPlaying
        {
            get
            {
                Observe();
                float now = Now();
                return S.playing && !S.paused && (looping || now < S.playStart + duration || now < ParticlesEnd(now));
            }
        }

        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (ps.isPlaying || ps.Now() < ps.ParticlesEnd(ps.Now()))
                {
                    return true;
                }
            }
            return false;
        }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (ps.S.paused)
                {
                    ps.S.offset = ps.S.pausedAt - Time.time;
                    ps.S.paused = false;
                }
                if (!ps.isPlaying)
                {
                    ps.Settle();
                    ps.S.playing = true;
                    ps.S.playStart = ps.Now();
                }
            }
        }

        // Stops emitting; the particles already out live on until their lifetime ends.
        public void Stop()
        {
            Stop(true);
        }

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.Settle();
                ps.S.playing = false;
            }
        }

        // Removes the particles alive now; a playing system goes on emitting.
        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.S.particlesUntil = float.NegativeInfinity;
                ps.S.clearedAt = ps.Now();
            }
        }

        // Advances the system's clock by t seconds and leaves it paused (Play resumes it); with
        // restart it first starts over with no particles.
        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                float now = ps.Now();
                if (restart)
                {
                    ps.S.particlesUntil = float.NegativeInfinity;
                    ps.S.clearedAt = now;
                    ps.S.playing = true;
                    ps.S.playStart = now;
                }
                ps.S.paused = true;
                ps.S.pausedAt = now + Math.Max(0f, t);
            }
        }

        // Emits count particles at once, whether or not the system is playing.
        public void Emit(int count)
        {
            Observe();
            if (count > 0)
            {
                S.particlesUntil = Math.Max(S.particlesUntil, Now() + startLifetime);
            }
        }

        // The engine starts a play-on-awake system each time its object becomes active: the object
        // calls Observe whenever its active state changes, and so does the system when it is asked.
        private void OnEnable()
        {
            S.seenActive = true;
            if (playOnAwake)
            {
                state = new PlayState { owner = this, seenActive = true, playing = true, playStart = Time.time };
            }
        }

        internal void Observe()
        {
            bool active = gameObject != null && gameObject.activeInHierarchy;
            if (active && !S.seenActive)
            {
                OnEnable();
            }
            S.seenActive = active;
        }

        private ParticleSystem[] Systems(bool withChildren)
        {
            ParticleSystem[] all = withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this };
            foreach (ParticleSystem ps in all)
            {
                ps.Observe();
            }
            return all;
        }

        // The last moment particles were emitted under the current settings, or -infinity. A rate
        // emits only once time has passed; bursts emit at the start.
        private float LastEmission(float now)
        {
            if (!S.playing || !emissionEnabled)
            {
                return float.NegativeInfinity;
            }
            float end = looping ? now : Math.Min(now, S.playStart + duration);
            bool emitted = bursts.Length > 0 || (rateOverTime > 0f && end > S.playStart);
            return emitted && end > S.clearedAt ? end : float.NegativeInfinity;
        }

        private float ParticlesEnd(float now)
        {
            return Math.Max(S.particlesUntil, LastEmission(now) + startLifetime);
        }

        // Keeps the particles emitted so far before a setting or the play state changes.
        private void Settle()
        {
            S.particlesUntil = ParticlesEnd(Now());
        }
    }
}
