// Stand-in for the Unity engine (UnityEngine.Animations.ParentConstraint): while active, puts its object at the
// weighted position and rotation of its sources each LateUpdate (no offsets); once Destroy is called on it, it no
// longer moves its object (RPCs here run at once, so a drop's RPC that places the object would otherwise be undone
// in the same frame). A MonoBehaviour here so the frame loop runs its LateUpdate.
using System.Collections.Generic;

namespace UnityEngine.Animations
{
    public struct ConstraintSource
    {
        public Transform sourceTransform { get; set; }
        public float weight { get; set; }
    }

    public sealed class ParentConstraint : MonoBehaviour
    {
        public bool constraintActive;
        readonly List<ConstraintSource> sources = new List<ConstraintSource>();

        public int AddSource(ConstraintSource source)
        {
            sources.Add(source);
            return sources.Count - 1;
        }

        void LateUpdate()
        {
            if (!constraintActive || Engine.DestroyPending(this)) return;
            float total = 0f;
            Vector3 position = Vector3.zero;
            Quaternion rotation = Quaternion.identity;
            foreach (ConstraintSource s in sources)
            {
                if (s.sourceTransform == null || s.weight <= 0f) continue;
                total += s.weight;
                position += s.sourceTransform.position * s.weight;
                rotation = Quaternion.Slerp(rotation, s.sourceTransform.rotation, s.weight / total);
            }
            if (total <= 0f) return;
            transform.position = position / total;
            transform.rotation = rotation;
        }
    }
}
