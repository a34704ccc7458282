// Stand-in for UnityEngine (Unity engine core): GameObject, activation and component lookup. Not Unity's code; written from the game's calls.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_all = new List<GameObject>();

        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_inScene;
        internal bool m_dontDestroy;
        int m_layer;
        string m_tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            Attach(new Transform());
            if (inScene)
            {
                m_inScene = true;
                s_all.Add(this);
            }
        }

        public Transform transform { get { return (Transform)m_components[0]; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is stored here, while Unity accepts only layers 0 to 31 and logs an error for
        /// other values.
        /// </summary>
        public int layer { get { return m_layer; } set { m_layer = value; } }
        /// <summary>
        /// Any string is accepted here, while Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get { return m_tag; } set { m_tag = value; } }
        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy { get { return m_inScene && !m_destroyed && ActiveChain; } }

        internal bool ActiveChain
        {
            get
            {
                for (Transform t = transform; t != null; t = t.m_parent)
                {
                    if (!t.gameObject.m_activeSelf) return false;
                }
                return true;
            }
        }

        public bool CompareTag(string tag) { return m_tag == tag; }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            ActivationChanged(was);
        }

        internal void ActivationChanged(bool was)
        {
            bool now = activeInHierarchy;
            if (was && !now) Deactivate(this, true);
            else if (!was && now) Activate(this);
        }

        static void Activate(GameObject g)
        {
            if (!g.m_activeSelf || g.m_destroyed) return;
            foreach (Component c in g.m_components.ToArray())
            {
                if (g.activeInHierarchy) c.Activated();
            }
            foreach (Transform child in g.transform.m_children.ToArray())
            {
                if (g.activeInHierarchy) Activate(child.gameObject);
            }
        }

        static void Deactivate(GameObject g, bool root)
        {
            if ((!g.m_activeSelf && !root) || g.m_destroyed) return;
            foreach (Component c in g.m_components.ToArray())
            {
                c.Deactivated();
                Coroutine.StopAll(c);
            }
            foreach (Transform child in g.transform.m_children.ToArray()) Deactivate(child.gameObject, false);
        }

        internal void Attach(Component c)
        {
            c.m_gameObject = this;
            m_components.Add(c);
        }

        internal void SetInScene(bool inScene)
        {
            if (m_inScene == inScene) return;
            m_inScene = inScene;
            if (inScene) s_all.Add(this);
            else s_all.Remove(this);
            foreach (Component c in m_components)
            {
                if (inScene) Engine.Register(c);
                else Engine.Unregister(c);
            }
            foreach (Transform child in transform.m_children) child.gameObject.SetInScene(inScene);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>
        /// RequireComponent and DisallowMultipleComponent are not honoured here. Unity adds the
        /// required components first and refuses a second component of a disallowed type, but this
        /// stub always creates and attaches one more.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform))
            {
                if (!(transform is RectTransform)) transform.ReplaceWith(new RectTransform());
                return transform;
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            if (m_inScene) Engine.Register(c);
            if (activeInHierarchy) c.Activated();
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components)
            {
                if (c is T t) return t;
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            Collect(list);
            return list.ToArray();
        }

        void Collect<T>(List<T> list)
        {
            foreach (Component c in m_components)
            {
                if (c is T t) list.Add(t);
            }
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }

        void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !ActiveChain) return;
            Collect(list);
            foreach (Transform child in transform.m_children) child.gameObject.CollectInChildren(list, includeInactive);
        }

        // Only active objects are searched: an inactive object finds the component on an active parent.
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.m_parent)
            {
                if (!t.gameObject.ActiveChain) continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject g in s_all)
            {
                if (g.m_destroyed || !g.activeInHierarchy || g.name != parts[parts.Length - 1]) continue;
                Transform t = g.transform;
                int i = parts.Length - 2;
                for (; i >= 0; i--)
                {
                    t = t.m_parent;
                    if (t == null || t.gameObject.name != parts[i]) break;
                }
                if (i < 0 && (!rooted || t.m_parent == null)) return g;
            }
            return null;
        }

        internal void SendUnityMessage(string methodName, object arg)
        {
            foreach (Component c in m_components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.enabled && !mb.m_destroyed) Messages.Send(mb, methodName, arg);
            }
        }

        internal override void DestroyNow()
        {
            if (m_destroyed) return;
            if (activeInHierarchy) Deactivate(this, true);
            Transform t = transform;
            if (t.m_parent != null) t.m_parent.m_children.Remove(t);
            t.m_parent = null;
            DestroyTree();
        }

        void DestroyTree()
        {
            foreach (Component c in m_components.ToArray())
            {
                if (c.m_awoken && !c.m_destroyed)
                {
                    c.m_awoken = false;
                    Messages.Call(c, Messages.Of(c).OnDestroy);
                }
            }
            foreach (Transform child in transform.m_children.ToArray()) child.gameObject.DestroyTree();
            foreach (Component c in m_components)
            {
                Engine.Unregister(c);
                c.m_destroyed = true;
            }
            if (m_inScene) s_all.Remove(this);
            m_destroyed = true;
        }

        internal void MarkDestroyed()
        {
            foreach (Component c in m_components) c.m_destroyed = true;
            foreach (Transform child in transform.m_children) child.gameObject.MarkDestroyed();
            m_destroyed = true;
        }
    }
}
