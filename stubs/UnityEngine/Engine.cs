// Stand-in for the Unity engine's player loop: keeps every GameObject of the running scenes, calls the lifecycle
// messages (Awake, OnEnable, Start, FixedUpdate, Update, coroutines, LateUpdate, OnDisable, OnDestroy) on private
// or public methods found by name, runs Invoke timers, destroys at the end of a frame, and copies objects for
// Instantiate. The host program (example/) drives it through EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the registered GameObjects and plays one Unity-like frame per Frame call. A frame runs
    /// due destroys, a queued scene load, EarlyUpdate, Start, FixedUpdate with PhysicsStep, Update,
    /// Invoke timers, coroutines, LateUpdate, end-of-frame coroutines, then destroys again.
    /// Messages are found by name through cached reflection and sent by CallMessage, which starts a
    /// coroutine when the method returns an IEnumerator. BeginDefer and EndDefer hold back Awake
    /// and OnEnable while a scene or clone is built, then wake its components together. Clone
    /// copies a GameObject tree and remaps serialized fields so references inside the tree point at
    /// the copies.
    /// </summary>
    internal static class Engine
    {
        internal sealed class Invocation
        {
            public readonly string method;
            public float due;
            public readonly float repeat;
            public Invocation(string method, float due, float repeat) { this.method = method; this.due = due; this.repeat = repeat; }
        }

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
        internal static int deferDepth;
        static readonly List<GameObject> deferred = new List<GameObject>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static void Reset()
        {
            foreach (GameObject go in objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
            foreach (GameObject go in objects.ToList()) go.destroyed = true;
            foreach (GameObject go in objects) foreach (Component c in go.components) c.destroyed = true;
            objects.Clear();
            pendingDestroy.Clear();
            deferred.Clear();
            deferDepth = 0;
        }

        internal static void Register(GameObject go) => objects.Add(go);
        internal static IEnumerable<GameObject> AllObjects() => objects.Where(g => !g.destroyed).ToList();
        internal static IEnumerable<GameObject> Roots() => AllObjects().Where(g => g.transform.parent == null);

        internal static IEnumerable<T> Find<T>(bool includeInactive) where T : class
        {
            foreach (GameObject go in AllObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (go is T g) yield return g;
                foreach (Component c in go.Live.ToList())
                    if (c is T t) yield return t;
            }
        }

        // ---- messages by name ----
        internal static MethodInfo Method(Type type, string name, int args)
        {
            if (methodCache.TryGetValue((type, name, args), out MethodInfo m)) return m;
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethodDefinition);
                if (m != null) break;
            }
            return methodCache[(type, name, args)] = m;
        }

        // Calls a message on one object: with the value when the method takes one parameter, else without.
        internal static bool CallMessage(object target, string name, object value = null)
        {
            MethodInfo m = Method(target.GetType(), name, 1);
            object[] args = new[] { value };
            if (m == null || (value != null && !m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
            {
                m = Method(target.GetType(), name, 0);
                args = null;
            }
            if (m == null) return false;
            try
            {
                object result = m.Invoke(target, args);
                if (result is IEnumerator routine && target is MonoBehaviour mb && Object.Alive(mb)) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }

        // ---- lifecycle ----
        internal static void ComponentAdded(Component c)
        {
            if (c.gameObject.isAsset || deferDepth > 0) return;
            if (c.gameObject.activeInHierarchy) Activate(c);
        }

        static void Activate(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.destroyed) return;
            if (!mb.awoken) { mb.awoken = true; CallMessage(mb, "Awake"); }
            if (mb.enabled && !mb.onEnableCalled && Object.Alive(mb) && mb.gameObject.activeInHierarchy)
            {
                mb.onEnableCalled = true;
                CallMessage(mb, "OnEnable");
            }
        }

        static void Deactivate(Component c)
        {
            if (c is MonoBehaviour mb && mb.onEnableCalled)
            {
                mb.onEnableCalled = false;
                CallMessage(mb, "OnDisable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (deferDepth > 0) return;
            var all = go.transform.SelfAndDescendants().Where(t => t.gameObject.activeSelf).SelectMany(t => t.gameObject.Live).ToList();
            foreach (Component c in all)
            {
                if (nowActive) Activate(c);
                else
                {
                    Deactivate(c);
                    if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                }
            }
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            if (b.gameObject == null || b.gameObject.isAsset || deferDepth > 0 || !b.gameObject.activeInHierarchy) return;
            if (enabled) Activate(b); else Deactivate(b);
        }

        // Objects made while a scene is built wake up together once it is complete.
        internal static void BeginDefer() => deferDepth++;
        internal static void EndDefer()
        {
            if (--deferDepth > 0) return;
            var list = objects.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.Live).ToList();
            foreach (Component c in list) if (Object.Alive(c) && c.gameObject.activeInHierarchy) Activate(c);
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (pendingDestroy.Any(p => ReferenceEquals(p.obj, obj))) return;
            pendingDestroy.Add((obj, Time.time + t));
        }

        internal static bool DestroyPending(Object obj) => pendingDestroy.Any(p => ReferenceEquals(p.obj, obj));

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                var tree = go.transform.SelfAndDescendants().ToList();
                foreach (Transform t in tree)
                    foreach (Component c in t.gameObject.Live.ToList()) Deactivate(c);
                foreach (Transform t in tree)
                    foreach (Component c in t.gameObject.Live.ToList())
                    {
                        if (c is MonoBehaviour mb)
                        {
                            if (mb.awoken) CallMessage(mb, "OnDestroy");
                            mb.coroutines.Clear();
                            mb.invocations.Clear();
                        }
                        c.destroyed = true;
                    }
                go.transform.parent?.children.Remove(go.transform);
                foreach (Transform t in tree) { t.gameObject.destroyed = true; objects.Remove(t.gameObject); }
            }
            else if (obj is Component c)
            {
                Deactivate(c);
                if (c is MonoBehaviour mb)
                {
                    if (mb.awoken) CallMessage(mb, "OnDestroy");
                    mb.coroutines.Clear();
                    mb.invocations.Clear();
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        // ---- the frame ----
        static IEnumerable<MonoBehaviour> Running() =>
            objects.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.Live.OfType<MonoBehaviour>())
                .Where(m => m.enabled && m.awoken).ToList();

        internal static void Frame()
        {
            // The host's input comes between frames, where Unity's input comes after the physics step and what it
            // destroys is gone before the next one: so what was destroyed between frames goes first.
            RunPendingDestroys();
            SceneManager.ProcessPendingLoad();
            Time.BeginFrame();
            EarlyUpdate?.Invoke();

            foreach (MonoBehaviour mb in Running())
                if (!mb.started && Object.Alive(mb) && mb.isActiveAndEnabled) { mb.started = true; CallMessage(mb, "Start"); }

            // Exactly one FixedUpdate pass and one physics step run per frame whenever timeScale
            // is above zero. Unity instead runs as many fixed steps as the elapsed scaled time
            // calls for, which can be none or several in one frame.
            if (Time.timeScale > 0)
            {
                foreach (MonoBehaviour mb in Running()) if (Object.Alive(mb) && mb.isActiveAndEnabled && mb.started) CallMessage(mb, "FixedUpdate");
                PhysicsStep?.Invoke(Time.fixedDeltaTime);
            }
            foreach (MonoBehaviour mb in Running()) if (Object.Alive(mb) && mb.isActiveAndEnabled && mb.started) CallMessage(mb, "Update");
            RunInvokes();
            RunCoroutines(false);
            foreach (MonoBehaviour mb in Running()) if (Object.Alive(mb) && mb.isActiveAndEnabled && mb.started) CallMessage(mb, "LateUpdate");
            RunCoroutines(true);

            RunPendingDestroys();
            Input.EndFrame();
        }

        static void RunPendingDestroys()
        {
            foreach (var p in pendingDestroy.Where(p => p.at <= Time.time).ToList())
            {
                pendingDestroy.Remove(p);
                if (!p.obj.destroyed) DestroyNow(p.obj);
            }
        }

        internal static Action<float> PhysicsStep;
        // Run at the start of each frame, after a scene load and before Start (the network update).
        internal static Action EarlyUpdate;

        static void RunInvokes()
        {
            foreach (GameObject go in objects.Where(g => !g.destroyed).ToList())
                foreach (MonoBehaviour mb in go.Live.OfType<MonoBehaviour>().ToList())
                    foreach (Invocation inv in mb.invocations.ToList())
                    {
                        if (!Object.Alive(mb) || inv.due > Time.time || !mb.invocations.Contains(inv)) continue;
                        if (inv.repeat > 0) inv.due += inv.repeat; else mb.invocations.Remove(inv);
                        CallMessage(mb, inv.method);
                    }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (GameObject go in objects.Where(g => !g.destroyed && g.activeInHierarchy).ToList())
                foreach (MonoBehaviour mb in go.Live.OfType<MonoBehaviour>().ToList())
                    foreach (Coroutine c in mb.coroutines.ToList())
                        if (!c.done && Object.Alive(mb) && c.Ready(endOfFrame))
                        {
                            try { c.Step(null); }
                            catch (Exception e) { c.done = true; mb.coroutines.Remove(c); Debug.LogException(e); }
                        }
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original, Transform parent, (Vector3 pos, Quaternion rot)? place, bool keepName)
        {
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                var map0 = new Dictionary<object, object>();
                CopyFields(so, copy, map0);
                copy.name = so.name + "(Clone)";
                return copy;
            }
            GameObject srcGo = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            BeginDefer();
            GameObject root;
            try
            {
                root = CopyTree(srcGo, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, pair.Value, map);
                root.name = srcGo.name + (keepName ? "" : "(Clone)");
                if (parent != null) root.transform.SetParent(parent, false);
                if (place.HasValue) { root.transform.position = place.Value.pos; root.transform.rotation = place.Value.rot; }
            }
            finally { deferDepth--; }
            if (deferDepth == 0)
                foreach (Transform t in root.transform.SelfAndDescendants().ToList())
                    if (t.gameObject.activeInHierarchy) foreach (Component c in t.gameObject.Live.ToList()) Activate(c);
            return original is GameObject ? (Object)root : (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, false) { layer = src.layer, tag = src.tag };
            go.activeSelfFlag = src.activeSelfFlag;
            map[src] = go;
            Transform st = src.transform;
            if (st is RectTransform rt)
            {
                var nrt = go.UseRectTransform();
                nrt.anchoredPosition = rt.anchoredPosition; nrt.sizeDelta = rt.sizeDelta; nrt.pivot = rt.pivot;
                nrt.anchorMin = rt.anchorMin; nrt.anchorMax = rt.anchorMax;
            }
            go.transform.localPosition = st.localPosition;
            go.transform.localRotation = st.localRotation;
            go.transform.localScale = st.localScale;
            map[st] = go.transform;
            foreach (Component c in src.Live.Where(c => !(c is Transform)))
            {
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.Attach(go);
                go.components.Add(nc);
                if (c is Behaviour b && !b.enabled) ((Behaviour)nc).enabled = false;
                map[c] = nc;
            }
            foreach (Transform child in st.children.Where(c => !c.destroyed).ToList())
            {
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.SetParent(go.transform, false);
                cc.transform.localPosition = child.localPosition;
                cc.transform.localRotation = child.localRotation;
                cc.transform.localScale = child.localScale;
            }
            return go;
        }

        // Copies the fields Unity serializes: public or [SerializeField] fields (and public auto-properties of the
        // stand-ins), references into the copied tree pointing at the copy, serializable classes and lists copied.
        internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();
        internal static List<FieldInfo> SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var list)) return list;
            list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    bool auto = f.Name.EndsWith(">k__BackingField") && IsPublicProperty(t, f.Name.Substring(1, f.Name.IndexOf('>') - 1));
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false) || auto) && Serializable(f.FieldType))
                        list.Add(f);
                }
            return fieldCache[type] = list;
        }

        // A serialized object as Unity makes it: with its parameterless constructor where it has one.
        internal static object New(Type t) =>
            t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);

        internal static bool Serializable(Type t)
        {
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || t.IsValueType && t.Namespace == "UnityEngine" || typeof(Events.UnityEventBase).IsAssignableFrom(t)
                || t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType;
        }

        static bool IsPublicProperty(Type t, string name)
        {
            PropertyInfo p = t.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
            return p != null && p.SetMethod != null && p.SetMethod.IsPublic;
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            Type t = v.GetType();
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (v is Array arr)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) list.Add(CopyValue(e, map));
                return list;
            }
            if (t.IsValueType && t.Namespace == "UnityEngine") return v;
            if (t.IsDefined(typeof(SerializableAttribute), false) || typeof(Events.UnityEventBase).IsAssignableFrom(t))
            {
                object copy = New(t);
                foreach (FieldInfo f in SerializedFields(t)) f.SetValue(copy, CopyValue(f.GetValue(v), map));
                if (v is Events.UnityEventBase ev) ((Events.UnityEventBase)copy).CopyCallsFrom(ev, map);
                return copy;
            }
            return v;
        }
    }
}
