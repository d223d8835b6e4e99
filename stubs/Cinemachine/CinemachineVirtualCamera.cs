// Stand-in for Cinemachine: virtual cameras as data (lens field of view, composer offset); the brain on the Unity
// camera puts that camera where the live (active) virtual camera is, after the scripts' LateUpdate.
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

    public class CinemachineBrain : MonoBehaviour
    {
        void LateUpdate()
        {
            foreach (CinemachineVirtualCamera vcam in FindObjectsOfType<CinemachineVirtualCamera>())
                if (vcam.isActiveAndEnabled)
                {
                    transform.SetPositionAndRotation(vcam.transform.position, vcam.transform.rotation);
                    GetComponent<Camera>().fieldOfView = vcam.m_Lens.FieldOfView;
                    return;
                }
        }
    }

    public abstract class CinemachineComponentBase : MonoBehaviour { }

    public class CinemachineComposer : CinemachineComponentBase
    {
        public Vector3 m_TrackedObjectOffset;
    }
}
