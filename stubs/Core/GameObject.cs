// Stand-in for the engine's GameObject, Component, Behaviour and MonoBehaviour (UnityEngine):
// activation with Awake/OnEnable/OnDisable, component lookup, tags, Finds, coroutines.
// Host-side: GameObject.Prefab(name) makes an asset root (never woken, updated, found or simulated).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool self = true, asset, keep;

        public GameObject(string name, params Type[] components) : this(name, false, typeof(Transform))
        {
            foreach (var t in components) AddComponent(t);
        }

        internal GameObject(string name, bool asset, Type transformType)
        {
            this.name = name;
            this.asset = asset;
            tr = (Transform)New(transformType);
            Attach(tr);
            if (!asset) World.objects.Add(this);
        }

        public static GameObject Prefab(string name) => new GameObject(name, true, typeof(Transform));

        internal bool live => !asset && !destroyed;
        internal void Attach(Component c) { c.go = this; comps.Add(c); }

        public GameObject gameObject => this;
        public Transform transform => tr;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => self;
        public bool activeInHierarchy => self && (tr.p == null || tr.p.go.activeInHierarchy);
        public bool active { get => activeInHierarchy; set => SetActive(value); }
        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (value != self) World.Change(this, () => self = value);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                var n = (Transform)New(componentType);
                n.go = this; n.p = tr.p; n.lp = tr.lp; n.lr = tr.lr; n.ls = tr.ls;
                n.kids.AddRange(tr.kids);
                n.kids.ForEach(k => k.p = n);
                if (n.p != null) n.p.kids[n.p.kids.IndexOf(tr)] = n;
                comps[0] = tr = n;
                return n;
            }
            var c = (Component)New(componentType);
            Attach(c);
            if (c is MonoBehaviour m && live && activeInHierarchy)
            {
                m.awake = true;
                World.Call(m, "Awake");
                World.Refresh(m);
            }
            return c;
        }

        static void Check(Type t)
        {
            if (!t.IsInterface && !typeof(Component).IsAssignableFrom(t))
                throw new ArgumentException("GetComponent requires that the requested component '" + t.Name + "' derives from MonoBehaviour or Component or is an interface.");
        }

        public Component GetComponent(Type type) => comps.FirstOrDefault(type.IsInstanceOfType);

        public T GetComponent<T>()
        {
            Check(typeof(T));
            foreach (var c in comps) if (c is T r) return r;
            return default;
        }

        public T[] GetComponents<T>()
        {
            Check(typeof(T));
            return comps.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var l = new List<T>();
            Walk(this, l, includeInactive, true);
            return l.Count > 0 ? l[0] : default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var l = new List<T>();
            Walk(this, l, includeInactive, false);
            return l.ToArray();
        }

        static void Walk<T>(GameObject g, List<T> l, bool inactive, bool first)
        {
            if (l.Count == 0) Check(typeof(T));
            if (!inactive && !g.activeInHierarchy) return;
            foreach (var c in g.comps)
                if (c is T r) { l.Add(r); if (first) return; }
            foreach (var k in g.tr.kids)
            {
                Walk(k.go, l, inactive, first);
                if (first && l.Count > 0) return;
            }
        }

        public T GetComponentInParent<T>()
        {
            Check(typeof(T));
            for (var t = tr; t != null; t = t.p)
                if (t.go.activeInHierarchy)
                    foreach (var c in t.go.comps) if (c is T r) return r;
            return default;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null);
        public void SendMessage(string methodName, object value)
        {
            foreach (var m in comps.OfType<MonoBehaviour>().ToArray()) World.Call(m, methodName, value);
        }

        public static GameObject Find(string name)
        {
            var parts = name.Split('/', StringSplitOptions.RemoveEmptyEntries);
            foreach (var g in World.objects)
            {
                if (!g.activeInHierarchy) continue;
                var t = g.tr;
                int i = parts.Length - 1;
                while (i >= 0 && t != null && t.go.name == parts[i]) { t = t.p; i--; }
                if (i < 0 && (t == null || !name.StartsWith("/"))) return g;
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject[] FindGameObjectsWithTag(string tag) => World.objects.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go.tr;
        public override string name { get => go.name; set => go.name = value; }
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string tag) => go.tag == tag;
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public void SendMessage(string methodName) => go.SendMessage(methodName, null);
        public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour m) World.Refresh(m);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awake, started, on;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!go.live || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new World.Co { m = this };
            c.st.Push(routine);
            World.cos.Add(c);
            World.Advance(c);
            return c.h;
        }

        public void StopAllCoroutines() => World.Stop(this);
    }
}
