// Stand-in for the Unity engine (Camera): a perspective camera that maps between the screen (Screen size, or its
// target texture's size) and the world through its transform and vertical field of view. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public RenderTexture targetTexture;

        static readonly List<Camera> made = new List<Camera>();
        public Camera() { made.Add(this); }

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                made.RemoveAll(c => c.destroyed);
                foreach (Camera c in made)
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        float Width => Math.Max(1, targetTexture != null ? targetTexture.width : Screen.width);
        float Height => Math.Max(1, targetTexture != null ? targetTexture.height : Screen.height);
        float TanHalf => (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        // The ray from the camera through a screen point (pixels, origin bottom left), starting on the near plane.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float tan = TanHalf, aspect = Width / Height;
            Vector3 dir = transform.rotation * new Vector3((2f * pos.x / Width - 1f) * tan * aspect, (2f * pos.y / Height - 1f) * tan, 1f);
            return new Ray(transform.position + dir * nearClipPlane, dir);
        }

        // Screen pixels of a world point; z is its distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float tan = TanHalf, aspect = Width / Height;
            return new Vector3((p.x / (p.z * tan * aspect) + 1f) * 0.5f * Width, (p.y / (p.z * tan) + 1f) * 0.5f * Height, p.z);
        }

        // The world point at viewport x, y (0..1) and z units in front of the camera.
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float tan = TanHalf, aspect = Width / Height;
            Vector3 p = new Vector3((2f * position.x - 1f) * tan * aspect * position.z, (2f * position.y - 1f) * tan * position.z, position.z);
            return transform.position + transform.rotation * p;
        }
    }
}
