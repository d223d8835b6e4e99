/*
 * Added at spawn time. It resets every child particle system with the given seed, starts them
 * after the delay, and destroys its object once the first one stops.
 */
using UnityEngine;

public class VFXParticleSystem : MonoBehaviour
{
    ParticleSystem[] psList;
    public float delay;
    public uint seed;
    bool played;
    // Start is called before the first frame update
    void Awake()
    {
        psList = GetComponentsInChildren<ParticleSystem>();
        if (psList.Length != 0)
        {
            foreach (var ps in psList)
            {
                ps.Stop();
                // A seed of 0 means automatic random seeding; any other value makes the effect
                // repeatable.
                if (seed == 0)
                    ps.useAutoRandomSeed = true;
                else
                {
                    ps.useAutoRandomSeed = false;
                    ps.randomSeed = seed;
                }
                ps.Simulate(0, true, true);
            }
            Invoke("PlayVFXParticleSystem", delay);
        }
    }
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Only the first particle system is watched, so its lifetime decides when the whole effect
        // is removed.
        if (psList.Length != 0 && psList[0] && played)
        {
            if (!psList[0].isPlaying)
            {
                Destroy(gameObject);
            }
        }
    }

    void PlayVFXParticleSystem()
    {
        played = true;
        foreach (var ps in psList)
        {
            ps.Play();
        }
    }
}
