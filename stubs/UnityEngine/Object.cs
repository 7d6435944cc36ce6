// Stand-in for Unity's object model: Object, ScriptableObject, GameObject, Component, Behaviour,
// MonoBehaviour, Transform and RectTransform. Nothing is drawn; Engine.cs runs the life cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName;

        public Object() { Engine.Register(this); }

        public virtual string name { get => objectName; set => objectName = value; }
        public HideFlags hideFlags { get; set; }

        static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object other) => other is null ? destroyed : ReferenceEquals(this, other);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        /// <summary>
        /// Returns the bare name here, whereas Unity's Object.ToString appends the type in
        /// parentheses after the name.
        /// </summary>
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent);
        public static void Destroy(Object obj) => Engine.Destroy(obj, false);
        public static void DestroyImmediate(Object obj) => Engine.Destroy(obj, true);
        public static void DontDestroyOnLoad(Object target) => Engine.Root(target).kept = true;
        public static T FindObjectOfType<T>() where T : Object => Engine.Live<T>().FirstOrDefault();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, prefab, kept;

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal GameObject RootObject => transform.parent == null ? this : transform.parent.gameObject.RootObject;
        internal bool Live => !destroyed && !RootObject.prefab;

        internal void Attach(Component c)
        {
            c.go = this;
            if (c is Transform && components.Count > 0) { components[0].destroyed = true; components[0] = c; }
            else components.Add(c);
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.m_Type0 != type && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            if (c is RectTransform rt)
            {
                var old = transform;
                rt.m_LocalPosition = old.m_LocalPosition; rt.m_LocalScale = old.m_LocalScale;
                rt.parentT = old.parentT; rt.children.AddRange(old.children);
                foreach (var child in rt.children) child.parentT = rt;
                if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
            }
            Attach(c);
            if (c is Behaviour b) b.Sync();
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.components.OfType<T>());
            foreach (var child in go.transform.children.ToArray()) Collect(child.gameObject, list, includeInactive);
        }
        /// <summary>
        /// Walks up through inactive objects too in this stub, whereas Unity's GetComponentInParent
        /// without includeInactive returns only components on active GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                foreach (var c in t.gameObject.components.OfType<T>()) return c;
            return default;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go?.name; set { if (go != null) go.name = value; } }
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        internal bool awakened, running;

        public bool enabled { get => m_Enabled; set { m_Enabled = value; Sync(); } }

        // Awake once the object is first active in the hierarchy, then OnEnable/OnDisable as that changes.
        internal void Sync()
        {
            if (destroyed || go == null || Engine.deferWake > 0 || !go.Live) return;
            var active = go.activeInHierarchy;
            if (active && !awakened)
            {
                awakened = true;
                Awoken();
                if (destroyed) return;
                active = go.activeInHierarchy;
            }
            var run = active && m_Enabled;
            if (run && !running) { running = true; Enabled(); }
            else if (!run && running) { running = false; Disabled(); }
            if (!active && this is MonoBehaviour m) Engine.StopCoroutines(m, null);
        }
        internal virtual void Awoken() { }
        internal virtual void Enabled() { }
        internal virtual void Disabled() { }
        internal virtual void Destroyed() { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        internal override void Awoken() => Engine.Call(this, "Awake");
        internal override void Enabled() => Engine.Call(this, "OnEnable");
        internal override void Disabled() => Engine.Call(this, "OnDisable");
        internal override void Destroyed() => Engine.Call(this, "OnDestroy");

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var method = Engine.Method(GetType(), methodName);
            var args = method.GetParameters().Length == 0 ? null : new[] { value };
            return Engine.StartCoroutine(this, (IEnumerator)method.Invoke(this, args), methodName);
        }
        public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, methodName);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopAllCoroutines() => Engine.StopCoroutines(this, null);
        public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time);
    }

    public class Transform : Component, IEnumerable
    {
        [SerializeField] internal Vector3 m_LocalPosition;
        [SerializeField] internal Vector3 m_LocalScale = Vector3.one;
        [SerializeField] internal Vector3 m_LocalEulerAngles;
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        public bool hasChanged { get; set; }
        public Transform parent { get => parentT; set => SetParent(value); }
        public int childCount => children.Count;
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public Vector3 localPosition { get => m_LocalPosition; set { m_LocalPosition = value; hasChanged = true; } }
        /// <summary>
        /// World position here is the parent's position plus the local offset, ignoring parent
        /// rotation and scale, which Unity's Transform applies. localEulerAngles and localScale
        /// therefore never move children in this stub.
        /// </summary>
        public Vector3 position
        {
            get => parentT == null ? m_LocalPosition : parentT.position + m_LocalPosition;
            set => localPosition = parentT == null ? value : value - parentT.position;
        }
        public Vector3 localScale { get => m_LocalScale; set { m_LocalScale = value; hasChanged = true; } }
        public Vector3 localEulerAngles { get => m_LocalEulerAngles; set { m_LocalEulerAngles = value; hasChanged = true; } }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var world = position;
            parentT?.children.Remove(this);
            parentT = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays) position = world;
            hasChanged = true;
            Engine.Refresh(gameObject);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
    }
}
