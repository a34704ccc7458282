// Stand-in for UnityEngine (Unity engine core): Resources, answering with what the host registered. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Resources
    {
        internal static readonly List<KeyValuePair<string, Object>> s_items = new List<KeyValuePair<string, Object>>();

        public static Object Load(string path)
        {
            foreach (KeyValuePair<string, Object> item in s_items)
            {
                if (string.Equals(item.Key, path, StringComparison.OrdinalIgnoreCase)) return item.Value;
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string folder = path.TrimEnd('/') + "/";
            List<T> list = new List<T>();
            foreach (KeyValuePair<string, Object> item in s_items)
            {
                if (path.Length > 0 && !string.Equals(item.Key, path, StringComparison.OrdinalIgnoreCase)
                    && !item.Key.StartsWith(folder, StringComparison.OrdinalIgnoreCase)) continue;
                T found = item.Value as T;
                if (found == null && item.Value is GameObject g) found = g.GetComponent<T>();
                if (found != null) list.Add(found);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Does nothing here, while Unity unloads the asset from memory so that the next access
        /// loads it again from disk.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
    }
}
