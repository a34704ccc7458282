// Stand-in for UnityEngine (Unity engine core): Component, Behaviour, MonoBehaviour. Not Unity's code; written from the game's calls.
using System.Collections;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;
        internal bool m_awoken, m_started, m_onEnabled;
        internal Messages m_messages;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }
        public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }

        internal override string GetName() { return m_gameObject.name; }
        internal override void SetName(string value) { m_gameObject.name = value; }

        internal virtual bool IsEnabled { get { return true; } }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }

        public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }

        public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }
        public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }

        internal void Activated()
        {
            if (m_destroyed) return;
            if (!m_awoken)
            {
                m_awoken = true;
                Messages.Call(this, Messages.Of(this).Awake);
            }
            if (!m_onEnabled && !m_destroyed && IsEnabled && m_gameObject.activeInHierarchy)
            {
                m_onEnabled = true;
                Messages.Call(this, Messages.Of(this).OnEnable);
            }
        }

        internal void Deactivated()
        {
            if (!m_onEnabled) return;
            m_onEnabled = false;
            Messages.Call(this, Messages.Of(this).OnDisable);
        }

        internal override void DestroyNow()
        {
            // A Transform silently survives here; Unity also refuses to destroy it but logs an
            // error saying to destroy the game object instead.
            if (m_destroyed || this is Transform) return;
            Deactivated();
            Coroutine.StopAll(this);
            if (m_awoken)
            {
                m_awoken = false;
                Messages.Call(this, Messages.Of(this).OnDestroy);
            }
            Engine.Unregister(this);
            m_gameObject.m_components.Remove(this);
            m_destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (m_gameObject == null || !m_gameObject.activeInHierarchy) return;
                if (value) Activated();
                else Deactivated();
            }
        }

        public bool isActiveAndEnabled { get { return m_enabled && m_gameObject.activeInHierarchy; } }

        internal override bool IsEnabled { get { return m_enabled; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutine.Start(this, routine);
        }

        public void StopAllCoroutines() { Coroutine.StopAll(this); }

        public static void print(object message) { Debug.Log(message); }
    }
}
