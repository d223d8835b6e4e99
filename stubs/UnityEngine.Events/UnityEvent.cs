// Stand-in for the Unity engine's events (UnityEngine.Events): persistent calls (a target object, a method name and
// an optional argument, as a scene or prefab stores them) that Invoke calls; UnityAction for the scene-loaded event.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>
    /// Only persistent calls exist here. Unity's runtime listeners (AddListener, RemoveListener)
    /// are absent.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        internal sealed class PersistentCall
        {
            public Object target;
            public string method;
            public object argument;
            public bool hasArgument;
        }
        internal List<PersistentCall> calls = new List<PersistentCall>();

        // A persistent call as stored in a scene or prefab; without an argument it receives the event's arguments.
        public void AddPersistentCall(Object target, string methodName) =>
            calls.Add(new PersistentCall { target = target, method = methodName });
        public void AddPersistentCall(Object target, string methodName, object argument) =>
            calls.Add(new PersistentCall { target = target, method = methodName, argument = argument, hasArgument = true });

        internal void CopyCallsFrom(UnityEventBase other, Dictionary<object, object> map)
        {
            calls = other.calls.Select(c => new PersistentCall
            {
                target = c.target != null && map.TryGetValue(c.target, out object t) ? (Object)t : c.target,
                method = c.method, argument = c.argument, hasArgument = c.hasArgument,
            }).ToList();
        }

        protected void InvokePersistent(object[] eventArgs)
        {
            foreach (PersistentCall c in calls.ToList())
            {
                if (c.target == null) continue;
                object[] args = c.hasArgument ? new[] { c.argument } : eventArgs;
                // The method is matched by name and argument count, falling back to a
                // parameterless one. Unity instead binds by the parameter types stored with the
                // call.
                var m = c.target.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public)
                    .FirstOrDefault(x => x.Name == c.method && x.GetParameters().Length == args.Length)
                    ?? c.target.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public)
                    .FirstOrDefault(x => x.Name == c.method && x.GetParameters().Length == 0);
                if (m == null) { Debug.LogError($"Persistent call {c.method} not found on {c.target}"); continue; }
                var ps = m.GetParameters();
                object[] callArgs = ps.Length == 0 ? null : ps.Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
                try { m.Invoke(c.target, callArgs); }
                catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }

        static object Convert(object v, Type t)
        {
            if (v == null || t.IsInstanceOfType(v)) return v;
            if (t.IsEnum) return v is string s ? Enum.Parse(t, s) : Enum.ToObject(t, v);
            return System.Convert.ChangeType(v, t);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void Invoke() => InvokePersistent(new object[0]);
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 arg0) => InvokePersistent(new object[] { arg0 });
    }
}
