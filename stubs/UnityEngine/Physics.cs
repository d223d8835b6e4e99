// Stand-in for the Unity engine (Physics): plain queries (ray and sphere casts, sphere checks, penetration) over
// the colliders' world bounds with layer masks and trigger handling, and one physics step (Simulate) that moves
// rigidbodies with gravity, stops them at colliders and sends the trigger and collision messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public struct Ray
    {
        Vector3 dir;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
        public Vector3 origin { get; set; }
        public Vector3 direction { get => dir; set => dir = value.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public Vector3 relativeVelocity { get; internal set; }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;
        const float Eps = 1e-4f;

        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public static bool queriesHitTriggers = true;

        // ---------- queries ----------

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out _);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);

        /// <summary>
        /// Each collider counts as its world-space bounds box, so a sphere or capsule is also hit
        /// in its box corners, whereas Unity tests the actual collider shapes. The same boxes serve
        /// the other queries and the physics step below.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Colliders().Where(c => Passes(c, layerMask, queryTriggerInteraction) && SqrDistance(c.bounds, position) < radius * radius).ToArray();

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            OverlapSphere(position, radius, layerMask, queryTriggerInteraction).Length > 0;

        // The shortest move (direction * distance) that takes colliderA, placed at positionA/rotationA, out of colliderB.
        public static bool ComputePenetration(Collider colliderA, Vector3 positionA, Quaternion rotationA,
            Collider colliderB, Vector3 positionB, Quaternion rotationB, out Vector3 direction, out float distance)
        {
            direction = Vector3.zero;
            distance = 0f;
            if (!colliderA || !colliderB || !colliderA.enabled || !colliderB.enabled) return false;
            // The answer always lies along one world axis, the one of least box overlap, whereas
            // Unity's result follows the shapes and may point in any direction.
            Bounds a = colliderA.BoundsAt(positionA, rotationA), b = colliderB.BoundsAt(positionB, rotationB);
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float o = Math.Min(a.max[i], b.max[i]) - Math.Max(a.min[i], b.min[i]);
                if (o <= 0f) return false;
                if (axis < 0 || o < distance) { axis = i; distance = o; }
            }
            direction[axis] = a.center[axis] < b.center[axis] ? -1f : 1f;
            return true;
        }

        // Every enabled collider on an active object.
        internal static List<Collider> Colliders() => Collider.Made().Where(c => c.Live).ToList();

        static bool Passes(Collider c, int mask, QueryTriggerInteraction q) =>
            (mask & (1 << c.gameObject.layer)) != 0 &&
            (!c.isTrigger || q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers));

        static float SqrDistance(Bounds b, Vector3 p) => (b.ClosestPoint(p) - p).sqrMagnitude;

        // A ray (radius 0) or a sphere moved along a line against the bounds grown by the radius. Colliders the ray
        // starts in (or the sphere starts overlapping) are not hit, as in Unity.
        static bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int mask, QueryTriggerInteraction q, out RaycastHit hit)
        {
            hit = default;
            if (direction.sqrMagnitude < 1e-12f) return false;
            Vector3 dir = direction.normalized;
            bool found = false;
            foreach (Collider c in Colliders())
            {
                if (!Passes(c, mask, q)) continue;
                Bounds b = c.bounds;
                Vector3 grow = Vector3.one * radius;
                if (!Slab(origin, dir, b.min - grow, b.max + grow, found ? hit.distance : maxDistance, out float t, out int axis)) continue;
                Vector3 normal = Vector3.zero;
                normal[axis] = dir[axis] > 0 ? -1f : 1f;
                hit = new RaycastHit { point = b.ClosestPoint(origin + dir * t), normal = normal, distance = t, collider = c };
                found = true;
            }
            return found;
        }

        // Entry distance of a line into a box, and the axis of the face it enters through; false if it starts inside.
        static bool Slab(Vector3 o, Vector3 d, Vector3 lo, Vector3 hi, float maxT, out float t, out int axis)
        {
            t = 0f;
            axis = -1;
            float tmax = maxT;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > t) { t = t1; axis = i; }
                if (t2 < tmax) tmax = t2;
                if (t > tmax) return false;
            }
            return axis >= 0;
        }

        // ---------- bodies ----------

        static bool Apart(Vector3 lo1, Vector3 hi1, Vector3 lo2, Vector3 hi2) =>
            lo1.x >= hi2.x - Eps || lo2.x >= hi1.x - Eps || lo1.y >= hi2.y - Eps || lo2.y >= hi1.y - Eps || lo1.z >= hi2.z - Eps || lo2.z >= hi1.z - Eps;
        static bool Overlaps(Bounds a, Bounds b) => Overlaps(a, b, 0) && Overlaps(a, b, 1) && Overlaps(a, b, 2);
        static bool Overlaps(Bounds a, Bounds b, int i) => a.min[i] < b.max[i] - Eps && b.min[i] < a.max[i] - Eps;

        // The enabled colliders on active objects at one moment, with their rigidbodies, bounds and whether they stop
        // moving bodies; a body that moves updates its own entries.
        internal sealed class World
        {
            internal readonly List<Collider> colliders;
            internal readonly Rigidbody[] bodies;
            internal readonly Bounds[] boxes;
            internal readonly Vector3[] lo, hi;
            internal readonly bool[] solid;

            internal World()
            {
                colliders = Colliders();
                bodies = colliders.Select(c => c.attachedRigidbody).ToArray();
                boxes = colliders.Select(c => c.bounds).ToArray();
                lo = boxes.Select(b => b.min).ToArray();
                hi = boxes.Select(b => b.max).ToArray();
                solid = new bool[colliders.Count];
                for (int i = 0; i < solid.Length; i++)
                    solid[i] = !colliders[i].isTrigger && !(colliders[i] is CharacterController cc && !cc.detectCollisions)
                        && !(bodies[i] is Rigidbody rb && !rb.detectCollisions);
            }
        }

        // Moves the body made of the colliders 'own' (its transform 't') by 'motion': first out of colliders it sits
        // in (along the shortest axis), then axis by axis, stopping where it would pass into another solid collider.
        // Returns the sides it was stopped on; 'blocked' gets one bit per stopped axis, 'contacts' the pairs touched.
        internal static CollisionFlags MoveBody(Transform t, List<Collider> own, Func<Collider, bool> isOwn, Vector3 motion,
            float stepOffset, out int blocked, List<(Collider self, Collider other)> contacts, World world = null)
        {
            blocked = 0;
            CollisionFlags flags = CollisionFlags.None;
            world ??= new World();
            Bounds[] mine = own.Select(c => c.bounds).ToArray();
            // Only solids within reach of this move matter.
            Bounds reach = mine[0];
            foreach (Bounds b in mine) reach.Encapsulate(b);
            reach.extents += Collider.Abs(motion) + Vector3.one * (stepOffset + 0.1f);
            Vector3 rlo = reach.min, rhi = reach.max;
            var near = new List<int>();
            var mineInWorld = new List<int>();
            for (int i = 0; i < world.colliders.Count; i++)
            {
                if (!world.solid[i] || Apart(rlo, rhi, world.lo[i], world.hi[i])) continue;
                if (isOwn(world.colliders[i])) mineInWorld.Add(i);
                else near.Add(i);
            }
            List<Collider> solids = near.Select(i => world.colliders[i]).ToList();
            Bounds[] others = near.Select(i => world.boxes[i]).ToArray();

            for (int k = 0; k < mine.Length; k++)
                for (int j = 0; j < others.Length; j++)
                {
                    if (!Overlaps(mine[k], others[j])) continue;
                    int axis = -1; float depth = 0;
                    for (int i = 0; i < 3; i++)
                    {
                        float o = Math.Min(mine[k].max[i], others[j].max[i]) - Math.Max(mine[k].min[i], others[j].min[i]);
                        if (axis < 0 || o < depth) { axis = i; depth = o; }
                    }
                    Vector3 push = Vector3.zero;
                    push[axis] = mine[k].center[axis] < others[j].center[axis] ? -depth : depth;
                    Shift(t, mine, push);
                }

            // Motion is applied one axis at a time (x, z, then y), so a diagonal move is resolved
            // as separate slides. Unity sweeps the shape along the whole motion at once.
            foreach (int axis in new[] { 0, 2, 1 })
            {
                float d = motion[axis];
                if (d == 0f) continue;
                var hits = new List<(int self, int other)>();
                float moved = SweepAxis(mine, others, axis, d, hits);
                if (axis != 1 && moved != d && stepOffset > 0f && hits.Count > 0)
                {
                    float feet = mine.Min(b => b.min.y), rise = hits.Max(h => others[h.other].max.y) - feet + Eps;
                    Vector3 up = new Vector3(0, rise, 0);
                    if (rise > 0f && rise <= stepOffset && !mine.Any(b => others.Any(o => Overlaps(new Bounds(b.center + up, b.size), o))))
                    {
                        Shift(t, mine, up);
                        hits.Clear();
                        moved = SweepAxis(mine, others, axis, d, hits);
                    }
                }
                Vector3 step = Vector3.zero;
                step[axis] = moved;
                Shift(t, mine, step);
                if (hits.Count == 0) continue;
                blocked |= 1 << axis;
                flags |= axis != 1 ? CollisionFlags.Sides : d < 0 ? CollisionFlags.Below : CollisionFlags.Above;
                foreach (var h in hits) contacts?.Add((own[h.self], solids[h.other]));
            }
            foreach (int i in mineInWorld)
            {
                world.boxes[i] = world.colliders[i].bounds;
                world.lo[i] = world.boxes[i].min;
                world.hi[i] = world.boxes[i].max;
            }
            return flags;
        }

        // How far the boxes 'mine' can go along one axis (signed), and which pairs stop them there.
        static float SweepAxis(Bounds[] mine, Bounds[] others, int axis, float d, List<(int, int)> hits)
        {
            int a1 = (axis + 1) % 3, a2 = (axis + 2) % 3;
            float allowed = Math.Abs(d);
            var gaps = new List<(int, int, float)>();
            for (int k = 0; k < mine.Length; k++)
                for (int j = 0; j < others.Length; j++)
                {
                    Bounds b = mine[k], o = others[j];
                    if (!Overlaps(b, o, a1) || !Overlaps(b, o, a2)) continue;
                    float gap = d > 0 ? o.min[axis] - b.max[axis] : b.min[axis] - o.max[axis];
                    if (gap < -Eps || gap > allowed) continue;
                    gap = Math.Max(gap, 0f);
                    allowed = gap;
                    gaps.Add((k, j, gap));
                }
            foreach (var (k, j, gap) in gaps)
                if (gap <= allowed + Eps) hits.Add((k, j));
            return Math.Sign(d) * allowed;
        }

        static void Shift(Transform t, Bounds[] boxes, Vector3 by)
        {
            if (by == Vector3.zero) return;
            t.position += by;
            for (int i = 0; i < boxes.Length; i++) boxes[i].center += by;
        }

        // ---------- the physics step ----------

        static Dictionary<long, (Collider, Collider)> triggerPairs = new Dictionary<long, (Collider, Collider)>();
        static Dictionary<long, (Collider, Collider)> contactPairs = new Dictionary<long, (Collider, Collider)>();

        static long Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
        }

        // One physics step: rigidbodies move, then collision and trigger messages go out.
        public static void Simulate(float step)
        {
            var contacts = new Dictionary<long, (Collider self, Collider other, Vector3 relative)>();
            var world = new World();
            var solidsOf = new Dictionary<Rigidbody, List<Collider>>(ReferenceEqualityComparer.Instance);
            for (int i = 0; i < world.colliders.Count; i++)
                if (world.solid[i] && world.bodies[i] is Rigidbody body)
                {
                    if (!solidsOf.TryGetValue(body, out var list)) solidsOf[body] = list = new List<Collider>();
                    list.Add(world.colliders[i]);
                }
            foreach (Rigidbody rb in Rigidbody.Made().Where(r => r.gameObject != null && r.gameObject.activeInHierarchy).ToList())
            {
                if (!rb) continue;
                if (rb.isKinematic) { rb.ClearPending(); continue; }
                Vector3 v = rb.velocity + rb.pendingVelocity + (rb.pendingAcceleration + (rb.useGravity ? gravity : Vector3.zero)) * step;
                Vector3 w = rb.angularVelocity + rb.pendingAngular + rb.pendingAngularAcceleration * step;
                rb.ClearPending();
                v *= Mathf.Clamp01(1f - rb.drag * step);
                w *= Mathf.Clamp01(1f - rb.angularDrag * step);
                if (w.sqrMagnitude > 49f) w = w.normalized * 7f;
                if (w != Vector3.zero) rb.transform.rotation = Quaternion.AngleAxis(w.magnitude * step * Mathf.Rad2Deg, w) * rb.transform.rotation;

                if (!solidsOf.TryGetValue(rb, out List<Collider> own))
                {
                    rb.transform.position += v * step;
                    rb.velocity = v; rb.angularVelocity = w;
                    continue;
                }
                var touched = new List<(Collider self, Collider other)>();
                // Other rigidbodies' colliders act as fixed walls: the moving body stops at them
                // and nothing is pushed. In Unity, colliding bodies exchange impulses.
                CollisionFlags flags = MoveBody(rb.transform, own, new HashSet<Collider>(own, ReferenceEqualityComparer.Instance).Contains, v * step, 0f, out int blocked, touched, world);
                foreach (var (self, other) in touched)
                {
                    Rigidbody orb = other.attachedRigidbody;
                    contacts[Key(self, other)] = (self, other, v - (orb != null ? orb.velocity : Vector3.zero));
                }
                for (int i = 0; i < 3; i++) if ((blocked & (1 << i)) != 0) v[i] = 0f;
                // Unity keeps a grounded body's spin and takes friction from the colliders' physic
                // materials. Here any body blocked from below loses all spin and slows by a fixed
                // 0.6 times gravity per second.
                if ((flags & CollisionFlags.Below) != 0)
                {
                    // Resting on something: friction slows the sliding, and it stops turning.
                    Vector3 flat = new Vector3(v.x, 0, v.z);
                    float slow = 0.6f * gravity.magnitude * step;
                    flat = flat.magnitude <= slow ? Vector3.zero : flat - flat.normalized * slow;
                    v = new Vector3(flat.x, v.y, flat.z);
                    w = Vector3.zero;
                }
                rb.velocity = v; rb.angularVelocity = w;
            }

            foreach (var pair in contacts)
            {
                var (self, other, rel) = pair.Value;
                string message = contactPairs.ContainsKey(pair.Key) ? "OnCollisionStay" : "OnCollisionEnter";
                if (self && other) Send(self, message, new Collision { collider = other, relativeVelocity = rel });
                if (self && other) Send(other, message, new Collision { collider = self, relativeVelocity = -rel });
            }
            // Only OnCollisionEnter and OnCollisionStay are sent. A pair missing from this step
            // simply drops out of contactPairs without the OnCollisionExit that Unity would send.
            contactPairs = contacts.ToDictionary(p => p.Key, p => (p.Value.self, p.Value.other));

            UpdateTriggers(world);
        }

        // Trigger pairs: a trigger overlapping another collider where one of them has a rigidbody or is a
        // character controller. Enter and exit go to both; a pair whose collider was disabled or destroyed is
        // dropped without an exit, as in Unity.
        static void UpdateTriggers(World world)
        {
            var live = Enumerable.Range(0, world.colliders.Count).Where(i => world.colliders[i].Live).ToList();
            List<Collider> all = live.Select(i => world.colliders[i]).ToList();
            Rigidbody[] bodies = live.Select(i => world.bodies[i]).ToArray();
            Bounds[] boxes = all.Select(c => c.bounds).ToArray();
            Vector3[] lo = boxes.Select(b => b.min).ToArray(), hi = boxes.Select(b => b.max).ToArray();
            int[] order = Enumerable.Range(0, all.Count).OrderBy(i => lo[i].x).ToArray();
            var now = new Dictionary<long, (Collider, Collider)>();
            for (int x = 0; x < order.Length; x++)
                for (int y = x + 1; y < order.Length; y++)
                {
                    int i = order[x], j = order[y];
                    if (lo[j].x >= hi[i].x - Eps) break;
                    Collider a = all[i], b = all[j];
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    if (!a.isTrigger && !b.isTrigger || Apart(lo[i], hi[i], lo[j], hi[j])) continue;
                    if (ra is null && rb is null && !(a is CharacterController) && !(b is CharacterController)) continue;
                    if (ReferenceEquals(ra, rb) && !(ra is null)) continue;
                    if ((!(ra is null) && !ra.detectCollisions) || (!(rb is null) && !rb.detectCollisions)) continue;
                    if ((a is CharacterController && b.transform.IsChildOf(a.transform)) || (b is CharacterController && a.transform.IsChildOf(b.transform))) continue;
                    now[Key(a, b)] = (a, b);
                }
            var before = triggerPairs;
            triggerPairs = now;
            // Only OnTriggerEnter and OnTriggerExit come from here. Unity also sends OnTriggerStay
            // every step a pair stays overlapping.
            foreach (var pair in now)
                if (!before.ContainsKey(pair.Key)) SendBoth(pair.Value, "OnTriggerEnter");
            foreach (var pair in before)
                if (!now.ContainsKey(pair.Key) && pair.Value.Item1.Live && pair.Value.Item2.Live) SendBoth(pair.Value, "OnTriggerExit");
        }

        static void SendBoth((Collider a, Collider b) pair, string message)
        {
            if (pair.a && pair.b) Send(pair.a, message, pair.b);
            if (pair.a && pair.b) Send(pair.b, message, pair.a);
        }

        // A physics message goes to the collider's object and to its rigidbody's object if that is another one.
        static void Send(Collider self, string message, object arg)
        {
            GameObject go = self.gameObject;
            Rigidbody rb = self.attachedRigidbody;
            go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            if (rb != null && rb.gameObject != go && rb.gameObject) rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
