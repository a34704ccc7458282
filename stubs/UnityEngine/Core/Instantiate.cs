// Stand-in for UnityEngine (Unity engine core): Object.Instantiate, cloning as Unity's serializer does. Not Unity's code.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public partial class Object
    {
        public static T Instantiate<T>(T original) where T : Object
        {
            Transform t = TransformOf(original);
            return t == null ? Clone(original, null, false, Vector3.zero, Quaternion.identity) : Clone(original, null, true, t.position, t.rotation);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Clone(original, parent, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Clone(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return Clone(original, parent, true, position, rotation);
        }

        static Transform TransformOf(Object o)
        {
            GameObject g = o as GameObject;
            if ((object)g == null && o is Component c) g = c.m_gameObject;
            return (object)g == null || g.m_destroyed ? null : g.transform;
        }

        static T Clone<T>(T original, Transform parent, bool place, Vector3 position, Quaternion rotation) where T : Object
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            Transform src = TransformOf(original);
            if (src == null)
            {
                Object copy = (Object)Serialized.New(original.GetType());
                map[original] = copy;
                Serialized.CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so) so.Created();
                return (T)copy;
            }
            GameObject root = CloneTree(src.gameObject, map);
            foreach (KeyValuePair<Object, Object> p in map)
            {
                if (!(p.Key is GameObject) && !(p.Key is Transform)) Serialized.CopyFields(p.Key, p.Value, map, 0);
            }
            root.name = src.gameObject.name + "(Clone)";
            Transform rt = root.transform;
            if (parent != null)
            {
                rt.m_parent = parent;
                parent.m_children.Add(rt);
            }
            if (place)
            {
                rt.position = position;
                rt.rotation = rotation;
            }
            if (parent == null || parent.gameObject.m_inScene)
            {
                root.SetInScene(true);
                root.ActivationChanged(false);
            }
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject g = new GameObject(src.name, false);
            g.m_activeSelf = src.m_activeSelf;
            g.layer = src.layer;
            g.tag = src.tag;
            map[src] = g;
            Transform st = src.transform;
            if (st is RectTransform srt)
            {
                RectTransform r = new RectTransform();
                g.transform.ReplaceWith(r);
                r.CopyRect(srt);
            }
            g.transform.CopyLocal(st);
            map[st] = g.transform;
            foreach (Component c in src.m_components)
            {
                if (c is Transform) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(n);
                if (c is Behaviour b) ((Behaviour)n).m_enabled = b.m_enabled;
                map[c] = n;
            }
            foreach (Transform child in st.m_children)
            {
                Transform ct = CloneTree(child.gameObject, map).transform;
                ct.m_parent = g.transform;
                g.transform.m_children.Add(ct);
            }
            return g;
        }
    }
}
