// Stand-in for Cinemachine: virtual cameras as data (lens field of view, composer offset). Nothing moves the Unity
// camera from them here.
using System;
using UnityEngine;

namespace Cinemachine
{
    [Serializable]
    public struct LensSettings
    {
        public float FieldOfView;
        public static LensSettings Default => new LensSettings { FieldOfView = 40f };
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public LensSettings m_Lens = LensSettings.Default;

        // The camera's pipeline stages are components on it or below it.
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase => GetComponentInChildren<T>(true);
    }

    public abstract class CinemachineComponentBase : MonoBehaviour { }

    public class CinemachineComposer : CinemachineComponentBase
    {
        public Vector3 m_TrackedObjectOffset;
    }
}
