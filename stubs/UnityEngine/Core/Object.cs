// Stand-in for UnityEngine (Unity engine core): Object, with Unity's null and lifetime. Not Unity's code; written from the game's calls.
using UnityEngine.StandIn;

namespace UnityEngine
{
    public partial class Object
    {
        string m_name = "";
        internal bool m_destroyed;

        /// <summary>
        /// Reading or setting the name of a destroyed object still works here, while Unity throws a
        /// MissingReferenceException.
        /// </summary>
        public string name { get { return GetName(); } set { SetName(value); } }

        internal virtual string GetName() { return m_name; }
        internal virtual void SetName(string value) { m_name = value; }

        internal static bool IsNull(Object o) { return (object)o == null || o.m_destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            return xn || yn ? xn && yn : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        public override bool Equals(object other) { return (other == null || other is Object) && this == (Object)other; }

        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString() { return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj)) Engine.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj)) obj.DestroyNow();
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if ((object)go == null && target is Component c) go = c.gameObject;
            if ((object)go != null) go.transform.Root.gameObject.m_dontDestroy = true;
        }

        internal virtual void DestroyNow() { m_destroyed = true; }
    }
}
