// Stand-in for the Unity engine's player loop: the host's controls (UnityEngine.StandIn.Engine). Not Unity's code; game code never uses it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine.StandIn
{
    public static partial class Engine
    {
        public static float frameStep = 0.02f;
        public static readonly List<string> LoggedErrors = new List<string>();
        public static bool quitRequested;
        public static string openedURL;
        public static bool fullScreen = true;
        public static TextWriter log;

        internal static bool s_inEndOfFrame;
        static readonly List<Component> s_updatables = new List<Component>();
        static readonly List<KeyValuePair<Object, double>> s_destroys = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        internal static string s_pendingScene;
        internal static bool s_pendingAdditive;
        static bool s_quitSent;

        // A fresh world: scene objects and registered resources become destroyed (without messages), scenes and
        // resources unregistered, time and input cleared. Screen size, seed, data path and frameStep are kept.
        public static void Reset()
        {
            foreach (GameObject g in GameObject.s_all.ToArray())
            {
                if (!g.m_destroyed && g.transform.m_parent == null) g.DestroyNow();
            }
            foreach (KeyValuePair<string, Object> r in Resources.s_items)
            {
                if (r.Value is GameObject g) g.MarkDestroyed();
                else r.Value.m_destroyed = true;
            }
            GameObject.s_all.Clear();
            s_updatables.Clear();
            s_destroys.Clear();
            s_scenes.Clear();
            Resources.s_items.Clear();
            Coroutine.Clear();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Unload();
            LoggedErrors.Clear();
            s_pendingScene = null;
            quitRequested = s_quitSent = false;
            openedURL = null;
        }

        public static void RegisterScene(string name, Action build) { s_scenes[name] = build; }

        public static void RegisterResource(string path, Object obj)
        {
            if (obj is GameObject g && g.m_inScene) MakePrefab(g);
            Resources.s_items.Add(new KeyValuePair<string, Object>(path, obj));
        }

        // Takes the object out of the scene (call it before adding components, so they get no messages); it and what is
        // added or parented under it stay asleep, survive scene loads, and Instantiate of it makes scene objects.
        public static GameObject MakePrefab(GameObject go)
        {
            bool was = go.activeInHierarchy;
            go.SetInScene(false);
            go.ActivationChanged(was);
            return go;
        }

        public static void LoadScene(string name) { LoadScene(name, false); }

        static void LoadScene(string name, bool additive)
        {
            Action build;
            if (!s_scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            if (!additive)
            {
                foreach (GameObject g in GameObject.s_all.ToArray())
                {
                    if (!g.m_destroyed && g.transform.m_parent == null && !g.m_dontDestroy) g.DestroyNow();
                }
                Time.s_levelLoad = Time.s_time;
            }
            build();
        }

        public static void SetScreenSize(int w, int h)
        {
            Screen.s_width = w;
            Screen.s_height = h;
        }

        public static void SetSeed(int seed) { Random.Seed(seed); }
        public static void SetDataPath(string path) { Application.s_dataPath = Path.GetFullPath(path); }
        // Input set between frames is seen from the next Step: GetKeyDown/GetKeyUp for that one frame, GetKey while held.
        public static void SetKey(KeyCode key, bool down) { Input.SetKey(key, down); }
        public static void SetMousePosition(Vector3 position) { Input.SetMousePosition(position); }
        public static void SetScroll(float delta) { Input.SetScroll(delta); }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        static void Frame()
        {
            Input.BeginFrame();
            Time.s_frame++;
            // Time.deltaTime here is always frameStep times timeScale, so a 0.02 step at timeScale
            // 0.5 gives 0.01; in Unity it follows the measured time of each frame.
            Time.s_deltaTime = frameStep * Time.timeScale;
            Time.s_time += Time.s_deltaTime;
            // The unscaled clock also moves by exactly frameStep each frame and ignores timeScale,
            // while Unity's realtimeSinceStartup follows the wall clock.
            Time.s_realtime += frameStep;
            Component[] live = s_updatables.ToArray();
            foreach (Component c in live)
            {
                if (c.m_onEnabled && !c.m_started && !c.m_destroyed) CallStart(c);
            }
            Time.s_inFixed = true;
            while (Time.s_fixedTime + Time.fixedDeltaTime <= Time.s_time + 1e-6)
            {
                Time.s_fixedTime += Time.fixedDeltaTime;
                Run(live, m => m.FixedUpdate);
                Physics.StepSimulation(Time.fixedDeltaTime);
            }
            Time.s_inFixed = false;
            Run(live, m => m.Update);
            Coroutine.Pass(false);
            Run(live, m => m.LateUpdate);
            ProcessDestroys();
            Camera.RenderEnabledCameras();
            s_inEndOfFrame = true;
            Coroutine.Pass(true);
            s_inEndOfFrame = false;
            ProcessDestroys();
            if (s_pendingScene != null)
            {
                string scene = s_pendingScene;
                s_pendingScene = null;
                LoadScene(scene, s_pendingAdditive);
            }
            // After Application.Quit, Unity's player exits. Here OnApplicationQuit is only sent
            // once, at the end of the frame, and later Step calls go on running frames.
            if (quitRequested && !s_quitSent)
            {
                s_quitSent = true;
                foreach (GameObject g in GameObject.s_all.ToArray())
                {
                    foreach (Component c in g.m_components.ToArray()) Messages.Call(c, Messages.Of(c).OnApplicationQuit);
                }
            }
        }

        static void CallStart(Component c)
        {
            c.m_started = true;
            object r = Messages.Call(c, Messages.Of(c).Start);
            if (r is System.Collections.IEnumerator e && c is MonoBehaviour mb && !mb.m_destroyed) mb.StartCoroutine(e);
        }

        static void Run(Component[] live, Func<Messages, MethodInfo> pick)
        {
            foreach (Component c in live)
            {
                if (!c.m_onEnabled || c.m_destroyed) continue;
                MethodInfo m = pick(Messages.Of(c));
                if (m == null) continue;
                if (!c.m_started) CallStart(c);
                if (c.m_onEnabled && !c.m_destroyed) Messages.Call(c, m);
            }
        }

        internal static void Register(Component c)
        {
            if (Messages.Of(c).Updatable) s_updatables.Add(c);
        }

        internal static void Unregister(Component c)
        {
            if (Messages.Of(c).Updatable) s_updatables.Remove(c);
            Coroutine.StopAll(c);
        }

        internal static void QueueDestroy(Object obj, float t) { s_destroys.Add(new KeyValuePair<Object, double>(obj, Time.s_time + t)); }

        static void ProcessDestroys()
        {
            while (true)
            {
                List<Object> due = new List<Object>();
                s_destroys.RemoveAll(d =>
                {
                    if (d.Value > Time.s_time + 1e-6) return false;
                    due.Add(d.Key);
                    return true;
                });
                if (due.Count == 0) return;
                foreach (Object o in due)
                {
                    if (!Object.IsNull(o)) o.DestroyNow();
                }
            }
        }

        internal static void Write(string prefix, object message)
        {
            if (log != null) log.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
        }

        internal static void Error(string message)
        {
            LoggedErrors.Add(message);
            if (log != null) log.WriteLine("Error: " + message);
        }
    }
}
