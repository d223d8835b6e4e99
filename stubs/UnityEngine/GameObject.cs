// Stand-in for the Unity engine (UnityEngine.GameObject): an object in the scene tree with a layer, a tag, an
// active flag and components; component lookups also work for interfaces, and SendMessage calls methods by name.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Holds a GameObject's components, with its transform placed first, and its own active flag;
    /// activeInHierarchy is worked out from the parents on every read. SetActive, AddComponent and
    /// the constructor report to Engine so it can send lifecycle messages. Objects made as assets
    /// are not registered and never count as active.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool persistent;
        internal bool isAsset;
        internal Scene sceneOf;

        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here, while Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        public Scene scene => persistent || transform.root.gameObject.persistent ? new Scene("DontDestroyOnLoad") : transform.root.gameObject.sceneOf;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            sceneOf = SceneManager.GetActiveScene();
            transform = new Transform();
            transform.Attach(this);
            components.Add(transform);
            if (!asset) Engine.Register(this);
        }

        internal RectTransform UseRectTransform()
        {
            var rt = new RectTransform { localPosition = transform.localPosition, localRotation = transform.localRotation, localScale = transform.localScale };
            rt.Attach(this);
            Transform parent = transform.parent;
            if (parent != null) parent.children[parent.children.IndexOf(transform)] = rt;
            rt.SetParentRaw(parent);
            foreach (Transform child in transform.children.ToList()) { rt.children.Add(child); child.SetParentRaw(rt); }
            components[0] = rt;
            transform = rt;
            return rt;
        }

        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => !destroyed && !isAsset && activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            if (!isAsset && was != activeInHierarchy) Engine.ActiveChanged(this, activeInHierarchy);
        }

        public bool CompareTag(string t) => tag == t;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (r.m_Type0 == typeof(RectTransform) && !(transform is RectTransform)) UseRectTransform();
                else if (r.m_Type0 != typeof(RectTransform) && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        internal IEnumerable<Component> Live => components.Where(c => !c.destroyed);

        public T GetComponent<T>() => (T)(object)Live.FirstOrDefault(c => c is T);
        public Component GetComponent(Type type) => Live.FirstOrDefault(type.IsInstanceOfType);
        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }
        public T[] GetComponents<T>() => Live.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            transform.SelfAndDescendants().Where(t => includeInactive || t.gameObject.activeInHierarchy || isAsset)
                .SelectMany(t => t.gameObject.Live.OfType<T>()).ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) =>
            GetComponentsInChildren<Component>(includeInactive).Where(type.IsInstanceOfType).ToArray();
        public T GetComponentInParent<T>() => GetComponentsInParent<T>().FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy || isAsset) list.AddRange(t.gameObject.Live.OfType<T>());
            return list.ToArray();
        }

        /// <summary>
        /// The options argument is ignored here, so nothing is reported when no component receives
        /// the message; Unity logs an error under SendMessageOptions.RequireReceiver.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            foreach (Component c in Live.ToList())
                if (c is MonoBehaviour) Engine.CallMessage(c, methodName, value);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject root in Engine.Roots())
                    if (root.name == parts[0] && root.activeInHierarchy)
                    {
                        Transform t = root.transform.Find(parts[1]);
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return Engine.AllObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }
}
