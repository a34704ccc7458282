// Stand-in for UnityEngine (Unity engine core): how Unity messages (Awake, Update, ...) are found and called. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal sealed class Messages
    {
        const BindingFlags Flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<Type, Messages> s_byType = new Dictionary<Type, Messages>();
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> s_named = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        internal MethodInfo Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit;

        internal bool Updatable { get { return Start != null || FixedUpdate != null || Update != null || LateUpdate != null; } }

        internal static Messages Of(Component c) { return c.m_messages ?? (c.m_messages = Of(c.GetType())); }

        internal static Messages Of(Type t)
        {
            Messages m;
            if (s_byType.TryGetValue(t, out m)) return m;
            m = new Messages
            {
                Awake = Find(t, "Awake", 0),
                OnEnable = Find(t, "OnEnable", 0),
                Start = Find(t, "Start", 0),
                FixedUpdate = Find(t, "FixedUpdate", 0),
                Update = Find(t, "Update", 0),
                LateUpdate = Find(t, "LateUpdate", 0),
                OnDisable = Find(t, "OnDisable", 0),
                OnDestroy = Find(t, "OnDestroy", 0),
                OnApplicationQuit = Find(t, "OnApplicationQuit", 0),
            };
            s_byType[t] = m;
            return m;
        }

        static MethodInfo Find(Type t, string name, int maxParams)
        {
            for (; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name == name && !m.IsAbstract && !m.ContainsGenericParameters && m.GetParameters().Length <= maxParams) return m;
                }
            }
            return null;
        }

        internal static object Call(object target, MethodInfo m, object[] args = null)
        {
            if (m == null) return null;
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return null;
        }

        internal static void Send(object target, string name, object arg)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(target.GetType(), name);
            MethodInfo m;
            if (!s_named.TryGetValue(key, out m)) s_named[key] = m = Find(key.Key, name, 1);
            if (m != null) Call(target, m, m.GetParameters().Length == 0 ? null : new object[] { arg });
        }
    }
}
