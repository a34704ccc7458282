// Stand-in for Unity's serializer rules, shared by Instantiate and JsonUtility. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.StandIn
{
    internal static class Serialized
    {
        const BindingFlags Flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        const int MaxDepth = 10;
        static readonly Assembly s_standIns = typeof(Object).Assembly;
        static readonly Dictionary<Type, bool> s_typeOk = new Dictionary<Type, bool>();
        static readonly Dictionary<Type, FieldInfo[]> s_unityFields = new Dictionary<Type, FieldInfo[]>(), s_cloneFields = new Dictionary<Type, FieldInfo[]>();

        static bool IsStandIn(Type t) { return t.Assembly == s_standIns; }
        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
        static bool IsDictionary(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>); }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            if (IsList(t)) return IsElement(t.GetGenericArguments()[0]);
            return IsElement(t);
        }

        static bool IsElement(Type t)
        {
            bool ok;
            if (s_typeOk.TryGetValue(t, out ok)) return ok;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) ok = true;
            else if (t.IsArray || IsList(t) || t.IsAbstract || t.IsInterface || t.IsPointer || t.ContainsGenericParameters || typeof(Delegate).IsAssignableFrom(t)) ok = false;
            else if (IsStandIn(t) && t.Namespace == "UnityEngine") ok = true;
            else ok = t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
            s_typeOk[t] = ok;
            return ok;
        }

        static bool IsCoreBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(object);
        }

        // Unity's rule: public or [SerializeField], not [NonSerialized], not readonly, of a serializable type. For clones, fields
        // declared by the stand-ins count whatever their visibility, since they hold what Unity keeps natively.
        internal static FieldInfo[] Fields(Type type, bool clone)
        {
            Dictionary<Type, FieldInfo[]> cache = clone ? s_cloneFields : s_unityFields;
            FieldInfo[] result;
            if (cache.TryGetValue(type, out result)) return result;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && !IsCoreBase(t); t = t.BaseType)
            {
                bool native = clone && IsStandIn(t);
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral) continue;
                    // [SerializeReference] gets no special case here: a field of interface or
                    // abstract type is left out, and a null field of a [Serializable] class type
                    // comes back as a new instance, while Unity keeps such a field null.
                    if (native ? IsSerializableType(f.FieldType) || IsDictionary(f.FieldType)
                        : !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType))
                    {
                        list.Add(f);
                    }
                }
            }
            return cache[type] = list.ToArray();
        }

        internal static object New(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(t, true);
            }
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            ISerializationCallbackReceiver before = src as ISerializationCallbackReceiver;
            if (before != null) before.OnBeforeSerialize();
            foreach (FieldInfo f in Fields(src.GetType(), true))
            {
                f.SetValue(dst, CloneValue(f.GetValue(src), f.FieldType, map, IsStandIn(f.DeclaringType), depth));
            }
            ISerializationCallbackReceiver after = dst as ISerializationCallbackReceiver;
            if (after != null) after.OnAfterDeserialize();
        }

        static object CloneValue(object v, Type declared, Dictionary<Object, Object> map, bool native, int depth)
        {
            if (v == null) return native || depth >= MaxDepth ? null : Empty(declared, map, depth);
            Object o = v as Object;
            if ((object)o != null)
            {
                Object c;
                return map.TryGetValue(o, out c) ? c : o;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || (t.IsValueType && IsStandIn(t))) return v;
            Array a = v as Array;
            if (a != null)
            {
                Type e = t.GetElementType();
                if (e.IsPrimitive || e.IsEnum || (e.IsValueType && IsStandIn(e))) return a.Clone();
                Array copy = Array.CreateInstance(e, a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), e, map, native, depth + 1), i);
                return copy;
            }
            if (IsList(t))
            {
                Type e = t.GetGenericArguments()[0];
                IList src = (IList)v, copy = (IList)Activator.CreateInstance(t, src.Count);
                foreach (object item in src) copy.Add(CloneValue(item, e, map, native, depth + 1));
                return copy;
            }
            if (IsDictionary(t))
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in (IDictionary)v) copy[e.Key] = CloneValue(e.Value, t.GetGenericArguments()[1], map, true, depth + 1);
                return copy;
            }
            if (depth >= MaxDepth) return t.IsValueType ? v : null;
            object n = New(t);
            CopyFields(v, n, map, depth + 1);
            return n;
        }

        static object Empty(Type t, Dictionary<Object, Object> map, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (IsList(t)) return Activator.CreateInstance(t);
            if (t.IsValueType || typeof(Object).IsAssignableFrom(t) || !IsElement(t)) return null;
            object n = New(t);
            CopyFields(n, n, map, depth + 1);
            return n;
        }
    }
}
