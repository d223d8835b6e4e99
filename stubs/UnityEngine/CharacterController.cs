// Stand-in for the Unity engine (CharacterController): an upright capsule collider that Move slides along the
// other solid colliders without passing into them (stepping up small ledges), recording velocity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class CharacterController : Collider
    {
        public Vector3 center;
        public float height = 2f;
        public float radius = 0.5f;
        public float stepOffset = 0.3f;
        public bool detectCollisions = true;

        Vector3 lastVelocity;

        public Vector3 velocity => lastVelocity;

        public CollisionFlags Move(Vector3 motion)
        {
            if (!enabled || !gameObject.activeInHierarchy) return CollisionFlags.None;
            Vector3 start = transform.position;
            CollisionFlags flags = Physics.MoveBody(transform, new List<Collider> { this }, c => c.transform.IsChildOf(transform), motion, stepOffset, out _, null);
            lastVelocity = Time.deltaTime > 0f ? (transform.position - start) / Time.deltaTime : Vector3.zero;
            return flags;
        }

        internal override void LocalBox(out Vector3 c, out Vector3 e) { c = center; e = new Vector3(radius, Math.Max(height * 0.5f, radius), radius); }

        // The capsule stays upright whatever the rotation; its radius follows the larger horizontal scale.
        internal override Bounds BoundsAt(Vector3 pos, Quaternion rot)
        {
            Vector3 s = Abs(transform.lossyScale);
            float r = radius * Math.Max(s.x, s.z), h = Math.Max(height * s.y * 0.5f, r);
            return new Bounds(pos + rot * Vector3.Scale(transform.lossyScale, center), new Vector3(r, h, r) * 2f);
        }
    }
}
