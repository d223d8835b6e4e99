// Stand-in for the Unity engine (colliders): box, sphere and capsule shapes kept as world-space axis-aligned
// bounds computed from their transform (position, rotation, lossy scale) for the plain physics in Physics.cs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        // Every collider made, so the physics need not search the whole scene.
        static readonly List<Collider> made = new List<Collider>();
        protected Collider() { made.Add(this); }
        internal static List<Collider> Made() { made.RemoveAll(c => c.destroyed); return made; }

        public Bounds bounds => BoundsAt(transform.position, transform.rotation);
        // The nearest rigidbody on this object or above it.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    foreach (Component c in t.gameObject.components)
                        if (c is Rigidbody rb && !rb.destroyed) return rb;
                return null;
            }
        }

        // The shape as a local box (center, half extents) before scale and rotation.
        internal abstract void LocalBox(out Vector3 center, out Vector3 halfExtents);

        // World bounds of the shape if its transform stood at pos/rot: the axis-aligned box around the rotated box.
        internal virtual Bounds BoundsAt(Vector3 pos, Quaternion rot)
        {
            LocalBox(out Vector3 c, out Vector3 e);
            Vector3 s = transform.lossyScale;
            e = Vector3.Scale(Abs(s), e);
            Vector3 ax = rot * new Vector3(e.x, 0, 0), ay = rot * new Vector3(0, e.y, 0), az = rot * new Vector3(0, 0, e.z);
            Vector3 ext = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            return new Bounds(pos + rot * Vector3.Scale(s, c), ext * 2f);
        }

        internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
        internal bool Live => this && enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override void LocalBox(out Vector3 c, out Vector3 e) { c = center; e = size * 0.5f; }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override void LocalBox(out Vector3 c, out Vector3 e) { c = center; e = Vector3.one * radius; }
        internal override Bounds BoundsAt(Vector3 pos, Quaternion rot)
        {
            Vector3 s = Abs(transform.lossyScale);
            float r = radius * Math.Max(s.x, Math.Max(s.y, s.z));
            return new Bounds(pos + rot * Vector3.Scale(transform.lossyScale, center), Vector3.one * (2f * r));
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1; // 0 = X, 1 = Y, 2 = Z

        internal override void LocalBox(out Vector3 c, out Vector3 e)
        {
            c = center;
            e = Vector3.one * radius;
            e[direction] = Math.Max(height * 0.5f, radius);
        }
    }
}
