// Stand-in for UnityEngine (Unity engine core): ScriptableObject and TextAsset. Not Unity's code; written from the game's calls.
using System;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T so = (T)Activator.CreateInstance(typeof(T), true);
            so.Created();
            return so;
        }

        internal void Created()
        {
            Messages m = Messages.Of(GetType());
            Messages.Call(this, m.Awake);
            Messages.Call(this, m.OnEnable);
        }

        internal override void DestroyNow()
        {
            if (m_destroyed) return;
            Messages m = Messages.Of(GetType());
            Messages.Call(this, m.OnDisable);
            Messages.Call(this, m.OnDestroy);
            m_destroyed = true;
        }
    }

    public class TextAsset : Object
    {
        readonly string m_text;
        readonly byte[] m_bytes;

        public TextAsset(string text) { m_text = text; }
        public TextAsset(byte[] bytes) { m_bytes = bytes; }

        public string text { get { return m_text ?? Encoding.UTF8.GetString(m_bytes); } }
        public byte[] bytes { get { return m_bytes ?? Encoding.UTF8.GetBytes(m_text); } }
    }
}
