// Stand-in for the Unity engine (Animator): keeps the parameters and IK goals the scripts set (triggers are kept
// as set booleans) and lists the parameters set; no animation is played.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AvatarIKGoal { LeftFoot = 0, RightFoot = 1, RightHand = 3 }

    public enum AnimatorControllerParameterType { Float = 1, Bool = 4 }

    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<AvatarIKGoal, Vector3> ikPositions = new Dictionary<AvatarIKGoal, Vector3>();
        readonly Dictionary<AvatarIKGoal, Quaternion> ikRotations = new Dictionary<AvatarIKGoal, Quaternion>();
        readonly Dictionary<AvatarIKGoal, float> ikPositionWeights = new Dictionary<AvatarIKGoal, float>();
        readonly Dictionary<AvatarIKGoal, float> ikRotationWeights = new Dictionary<AvatarIKGoal, float>();

        public AnimatorControllerParameter[] parameters =>
            bools.Keys.Select(n => new AnimatorControllerParameter { name = n, type = AnimatorControllerParameterType.Bool })
                .Concat(floats.Keys.Select(n => new AnimatorControllerParameter { name = n, type = AnimatorControllerParameterType.Float })).ToArray();

        /// <summary>
        /// A trigger stays set here until cleared. In Unity, a transition that uses a trigger
        /// resets it.
        /// </summary>
        public void SetTrigger(string name) => bools[name] = true;
        /// <summary>
        /// Any name is accepted and added here. Unity warns about a parameter its controller lacks
        /// and ignores it.
        /// </summary>
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;

        public void SetIKPositionWeight(AvatarIKGoal goal, float value) => ikPositionWeights[goal] = value;
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) => ikRotationWeights[goal] = value;
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) => ikPositions[goal] = goalPosition;
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) => ikRotations[goal] = goalRotation;
        // Without a skeleton an unset goal stands at the animated object's position.
        public Vector3 GetIKPosition(AvatarIKGoal goal) => ikPositions.TryGetValue(goal, out Vector3 p) ? p : transform.position;
    }
}
