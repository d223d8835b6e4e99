// Stand-in for the Unity engine (Rigidbody): velocity, mass, gravity and forces that Physics.Simulate applies in
// its next step; kinematic bodies stay where the scripts put them.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic;
        public bool detectCollisions = true;
        Vector3 linear, angular;
        // Motion state is not serialized: a copy starts at rest.
        public Vector3 velocity { get => linear; set => linear = value; }
        public Vector3 angularVelocity { get => angular; set => angular = value; }

        // Every rigidbody made, so the physics step need not search the whole scene.
        static readonly List<Rigidbody> made = new List<Rigidbody>();
        public Rigidbody() { made.Add(this); }
        internal static List<Rigidbody> Made() { made.RemoveAll(r => r.destroyed); return made; }

        // What AddForce/AddTorque asked for since the last step.
        internal Vector3 pendingVelocity, pendingAcceleration, pendingAngular, pendingAngularAcceleration;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: pendingAcceleration += force / mass; break;
                case ForceMode.Acceleration: pendingAcceleration += force; break;
                case ForceMode.Impulse: pendingVelocity += force / mass; break;
                case ForceMode.VelocityChange: pendingVelocity += force; break;
            }
        }

        // Torque turns the body as if its inertia were its mass.
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: pendingAngularAcceleration += torque / mass; break;
                case ForceMode.Acceleration: pendingAngularAcceleration += torque; break;
                case ForceMode.Impulse: pendingAngular += torque / mass; break;
                case ForceMode.VelocityChange: pendingAngular += torque; break;
            }
        }

        public void MovePosition(Vector3 position) => transform.position = position;

        internal void ClearPending() { pendingVelocity = pendingAcceleration = pendingAngular = pendingAngularAcceleration = Vector3.zero; }
    }
}
