/*
 * Singleton that loads every prefab in the VFX resources folder into a table keyed by name, then
 * spawns copies by name. The short overloads fill in rotation, scale, parent and seed, then call
 * the full overload. That overload attaches a VFXParticleSystem so the effect plays after its
 * delay and removes itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class VFXManager : MonoBehaviour
{
    #region SINGLETON PATTERN
    public static VFXManager instance = null;
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            VFXList = new Dictionary<string, GameObject>();
            var g = Resources.LoadAll<GameObject>("VFX");
            foreach (var go in g)
            {
                // Dictionary.Add throws if two prefabs share a name, so names in the folder must
                // be unique.
                VFXList.Add(go.name, go);
            }
        }
        else
        {
            Destroy(this.gameObject);
        }
    }
    #endregion

    public Dictionary<string, GameObject> VFXList;
    public GameObject SpawnVFX(string name, Vector3 position, float delay = 0, uint seed = 0)
    {
        return SpawnVFX(name, position, Quaternion.identity, new Vector3(1, 1, 1), null, delay, seed);
    }
    public GameObject SpawnVFX(string name, Vector3 position, Vector3 scale, float delay = 0, uint seed = 0)
    {
        return SpawnVFX(name, position, Quaternion.identity, scale, null, delay, seed);
    }
    public GameObject SpawnVFX(string name, Transform transform, float delay = 0)
    {
        // Parents the effect to the transform and draws a random seed; if the draw is 0, seeding
        // is automatic.
        return SpawnVFX(name, transform.position, transform.rotation, new Vector3(1, 1, 1), transform, delay, (uint)Random.Range(0, int.MaxValue));
    }

    public GameObject SpawnVFX(string name, Vector3 position, Quaternion rotation, Vector3 scale, Transform parent = null, float delay = 0, uint seed = 0)
    {
        if (VFXList.ContainsKey(name))
        {
            GameObject vfx = Instantiate(VFXList[name], position, rotation, parent);
            vfx.transform.localScale = scale;
            // The object is deactivated before AddComponent, so the new component's Awake runs at
            // SetActive(true), after delay and seed are set.
            vfx.SetActive(false);
            var psVFX = vfx.AddComponent<VFXParticleSystem>();
            psVFX.delay = delay;
            psVFX.seed = seed;
            vfx.SetActive(true);
            return vfx;
        }
        Debug.LogError("VFX {" + name + "} does not exist. Likely is not in the VFX resource folder or name is incorrect");
        return null;
    }
}
