/*
 * Builds the "Game" scene in code and registers the builder with the engine under that name, after
 * the shared assets are made. Build creates inactive roots, hangs children and components under
 * them, then wakes them. Add, New and Asset all run FillSerialized, which gives unset serialized
 * fields the empty values a loaded scene would hold, before Set writes the named values over them.
 * Fields are reached by reflection through their runtime type, walking up the base classes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host
{
    // The "Game" scene as Unity would load it, built in code: the named objects the game looks up, its real
    // components with their serialized fields set, and the prefabs and Resources it loads. Plain data only;
    // art is blank placeholders.
    public static partial class GameScene
    {
        /// <summary>
        /// Field and FillSerialized add DeclaredOnly and walk the base types themselves, because a
        /// plain lookup on a derived type does not return a base class's private fields.
        /// </summary>
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static void Register()
        {
            // Assets are made before the scene is registered, so they exist by the time Build can
            // run.
            BuildAssets();
            Engine.RegisterScene("Game", Build);
        }

        // Objects are created inactive with their fields set, then woken root by root (Map first, so its
        // instance exists for every OnEnable). Start runs in creation order, so Game comes first.
        static void Build()
        {
            List<GameObject> roots = new List<GameObject>();
            GameObject game = Root("Game", roots);
            GameObject map = Root("Map", roots);
            BuildWorld(game, map, roots);
            BuildGUI(roots);
            // Runs once the world and GUI objects both exist, while everything is still asleep.
            BuildWorldLinks();
            map.SetActive(true);
            // The loop reaches Map again; SetActive(true) on an already active object changes
            // nothing.
            foreach (GameObject root in roots) root.SetActive(true);
        }

        // ---- helpers ----

        static GameObject Root(string name, List<GameObject> roots)
        {
            GameObject g = new GameObject(name);
            // Starting inactive keeps Awake and OnEnable from running before the builders set the
            // fields.
            g.SetActive(false);
            roots.Add(g);
            return g;
        }

        static GameObject Go(string name, GameObject parent, bool active = true)
        {
            GameObject g = new GameObject(name);
            // A child left active still sleeps until its inactive root is woken; one made inactive
            // here stays asleep even then.
            if (!active) g.SetActive(false);
            if (parent != null)
            {
                // Resetting the local transform puts the child at its parent's origin, unrotated
                // and unscaled, whatever the parent's world placement.
                g.transform.parent = parent.transform;
                g.transform.localPosition = Vector3.zero;
                g.transform.localEulerAngles = Vector3.zero;
                g.transform.localScale = Vector3.one;
            }
            return g;
        }

        static GameObject Go(string name, GameObject parent, Vector3 localPosition)
        {
            GameObject g = Go(name, parent);
            g.transform.localPosition = localPosition;
            return g;
        }

        // A prefab asset: out of the scene, woken only in its instances.
        static GameObject Prefab(string name)
        {
            GameObject g = new GameObject(name);
            Engine.MakePrefab(g);
            return g;
        }

        static T Add<T>(GameObject g) where T : Component
        {
            T c = g.AddComponent<T>();
            FillSerialized(c, 0);
            return c;
        }

        static T Add<T>(GameObject g, params object[] fieldValues) where T : Component
        {
            T c = Add<T>(g);
            // Set runs after FillSerialized, so the given values overwrite the empty defaults.
            Set(c, fieldValues);
            return c;
        }

        // Sets fields by name (any visibility, declared anywhere up the hierarchy): name, value, name, value...
        static T Set<T>(T target, params object[] fieldValues)
        {
            // An odd-length list throws IndexOutOfRangeException on its last name; an unknown name
            // throws MissingFieldException from Field.
            for (int i = 0; i < fieldValues.Length; i += 2) Field(target.GetType(), (string)fieldValues[i]).SetValue(target, fieldValues[i + 1]);
            return target;
        }

        static object Get(object target, string name) { return Field(target.GetType(), name).GetValue(target); }

        static FieldInfo Field(Type type, string name)
        {
            // The first match from the runtime type upward wins, so a derived field hides a base
            // field of the same name.
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Fields | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            throw new MissingFieldException(type.Name, name);
        }

        static T New<T>(params object[] fieldValues) where T : new()
        {
            T o = new T();
            FillSerialized(o, 0);
            return Set(o, fieldValues);
        }

        static T Asset<T>(string name, params object[] fieldValues) where T : ScriptableObject
        {
            T o = ScriptableObject.CreateInstance<T>();
            o.name = name;
            FillSerialized(o, 0);
            return Set(o, fieldValues);
        }

        static List<T> List<T>(params T[] items) { return new List<T>(items); }

        static RangedFloat Range(float min, float max) { return new RangedFloat { minValue = min, maxValue = max }; }

        // What a loaded scene holds for fields the scene file leaves empty: "" strings, empty lists and
        // arrays, and a default object for each serializable class field (object references stay null).
        static void FillSerialized(object o, int depth)
        {
            // Depth counts nested serializable objects: the top object is 0, so objects at depth 5
            // keep null fields, which also stops a type that contains itself from recursing
            // forever.
            if (depth > 4) return;
            // The walk stops at the engine's own types, so only the game's classes are filled.
            for (Type t = o.GetType(); t != null && t.Assembly != typeof(Component).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields | BindingFlags.DeclaredOnly))
                {
                    // Readonly, const and NonSerialized fields are skipped, and a non-public field
                    // only counts with SerializeField.
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    // Values set by field initializers, such as a list created inline, are kept.
                    if (f.GetValue(o) != null) continue;
                    object v = EmptyValue(f.FieldType, depth);
                    if (v != null) f.SetValue(o, v);
                }
            }
        }

        static object EmptyValue(Type t, int depth)
        {
            if (t == typeof(string)) return "";
            // A one-dimensional array becomes an empty array of its element type; an array of
            // higher rank stays null.
            if (t.IsArray) return t.GetArrayRank() == 1 ? Array.CreateInstance(t.GetElementType(), 0) : null;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            // Value types keep their default; engine objects, delegates, other generic types,
            // classes without [Serializable] and classes without a parameterless constructor stay
            // null.
            if (t.IsValueType || t.IsAbstract || t.IsInterface || typeof(UnityEngine.Object).IsAssignableFrom(t)
                || typeof(Delegate).IsAssignableFrom(t) || t.IsGenericType || !t.IsDefined(typeof(SerializableAttribute), false)
                || t.GetConstructor(Type.EmptyTypes) == null) return null;
            object v = Activator.CreateInstance(t);
            FillSerialized(v, depth + 1);
            return v;
        }

        static int Layer(string name) { return LayerMask.NameToLayer(name); }

        static void SetLayer(GameObject g, string layer)
        {
            g.layer = Layer(layer);
            // Applies the layer to every descendant, depth first.
            foreach (Transform child in g.transform) SetLayer(child.gameObject, layer);
        }

        static Material Mat(string name)
        {
            Material m = new Material(Shader.Find("Standard"));
            m.name = name;
            return m;
        }

        static Texture2D Tex(int w, int h, Color c)
        {
            Texture2D t = new Texture2D(w, h);
            Color[] pixels = new Color[w * h];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = c;
            t.SetPixels(pixels);
            t.Apply();
            return t;
        }

        static AudioClip Clip(string name, float length)
        {
            AudioClip c = new AudioClip();
            c.name = name;
            c.length = length;
            return c;
        }

        static Sprite Sprite(string name)
        {
            Sprite s = new Sprite();
            s.name = name;
            return s;
        }
    }
}
