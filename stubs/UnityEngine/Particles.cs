// Stand-in for the Unity engine: ParticleSystem; nothing is drawn, a system is alive for its duration after Play or Emit.
using System;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private bool _playing;
        private float _aliveUntil = float.NegativeInfinity;

        public float duration { get; } = 5f;
        public int maxParticles { get; set; } = 1000;
        public bool isPlaying => _playing && Time.time < _aliveUntil;

        public bool IsAlive()
        {
            return Time.time < _aliveUntil;
        }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system._playing = true;
                // A system stays alive exactly duration seconds after Play, as if it did not loop;
                // Unity's looping default stays alive until stopped.
                system._aliveUntil = Time.time + system.duration;
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system._playing = false;
                system._aliveUntil = float.NegativeInfinity;
            }
        }

        public void Emit(int count)
        {
            if (count > 0)
            {
                _aliveUntil = Math.Max(_aliveUntil, Time.time + duration);
            }
        }

        private ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
        }
    }
}
