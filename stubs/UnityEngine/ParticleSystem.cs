// Stand-in for the Unity engine (ParticleSystem): records play, stop and simulate; a system that does not loop
// stops playing once its duration and its particles' lifetime have passed on the game clock. Nothing is drawn.
using System.Linq;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public float duration = 5f;
        public bool loop = true;
        public float startLifetime = 5f;
        public bool useAutoRandomSeed = true;
        public uint randomSeed;

        bool playing;
        float startedAt, elapsed;

        public bool isPlaying
        {
            get
            {
                if (playing && !loop && Time.time - startedAt >= duration + startLifetime) { playing = false; elapsed = 0f; }
                return playing;
            }
        }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
                if (!ps.isPlaying) { ps.playing = true; ps.startedAt = Time.time - ps.elapsed; }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) { ps.playing = false; ps.elapsed = 0f; }
        }

        // Moves the systems to a time (from the start if restart) and leaves them paused there.
        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                float at = restart ? 0f : ps.isPlaying ? Time.time - ps.startedAt : ps.elapsed;
                ps.playing = false;
                ps.elapsed = at + t;
            }
        }

        ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
    }
}
