// Stand-in for UnityEngine (Unity engine core): PlayerPrefs, kept in a file under Application.persistentDataPath. Not Unity's code.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
        }

        static Store s_store;
        static string s_file;

        static Store Data
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (s_store == null || file != s_file)
                {
                    s_file = file;
                    s_store = File.Exists(file) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(file)) : new Store();
                }
                return s_store;
            }
        }

        internal static void Unload() { s_store = null; }

        /// <summary>
        /// Rewrites the whole file on every SetInt or SetFloat, while Unity keeps changes in memory
        /// and writes them only on PlayerPrefs.Save or when the application quits.
        /// </summary>
        static void Save() { File.WriteAllText(s_file, JsonConvert.SerializeObject(s_store, Formatting.Indented)); }

        public static void SetInt(string key, int value)
        {
            Data.ints[key] = value;
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            Data.floats[key] = value;
            Save();
        }

        public static int GetInt(string key, int defaultValue)
        {
            int v;
            return Data.ints.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static float GetFloat(string key)
        {
            float v;
            return Data.floats.TryGetValue(key, out v) ? v : 0f;
        }
    }
}
