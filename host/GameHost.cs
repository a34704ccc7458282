using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    // The engine's part at run time: starts the game as Unity would, then carries out the player's commands.
    public static class GameHost
    {
        static TextWriter s_out = TextWriter.Null;
        static GameObject s_hovered;

        public static void Start(string dataPath, int seed, TextWriter output)
        {
            s_out = output ?? TextWriter.Null;
            Engine.Reset();
            Engine.log = Console.Error;
            Engine.SetDataPath(dataPath);
            Directory.CreateDirectory(Application.persistentDataPath);
            Engine.SetSeed(seed);
            Engine.SetScreenSize(1920, 1080);
            Engine.fullScreen = true;
            Engine.SetMousePosition(new Vector3(960f, 540f, 0f));
            s_hovered = null;
            Engine.pointerOverUI = false;
            GameScene.Register();
            // The first scene of the build is the main menu: the game's own entry to it.
            Game.LoadMainMenu();
            Engine.Step(1);
        }

        // One command a line; returns false on "quit".
        public static bool Execute(string line)
        {
            string[] a = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0 || a[0].StartsWith("#")) return true;
            try
            {
                Run(a);
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
            {
                s_out.WriteLine(e.Message);
            }
            return a[0] != "quit" && !Engine.quitRequested;
        }

        static void Run(string[] a)
        {
            switch (a[0])
            {
                case "frames": Engine.Step(a.Length > 1 ? int.Parse(a[1]) : 1); break;
                case "key": Key(a[1], (KeyCode)Enum.Parse(typeof(KeyCode), a[2], true)); break;
                case "mouse": Hover(null); Engine.SetMousePosition(new Vector3(F(a[1]), F(a[2]), 0f)); break;
                case "mouseworld":
                    Hover(null);
                    Engine.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(F(a[1]), F(a[2]), F(a[3]))));
                    break;
                case "button": Key(a[1], KeyCode.Mouse0 + int.Parse(a[2])); break;
                case "scroll": Engine.SetScroll(F(a[1])); break;
                case "hover": Hover(Find(string.Join(" ", a.Skip(1)))); Engine.Step(1); break;
                case "click": Click(string.Join(" ", a.Skip(1))); break;
                case "set": Set(string.Join(" ", a.Skip(1).Take(a.Length - 2)), a[a.Length - 1]); break;
                case "print": PrintScreen(); break;
                case "quit": break;
                default: s_out.WriteLine("unknown command: " + a[0]); break;
            }
        }

        static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        static void Key(string how, KeyCode key)
        {
            if (how == "down" || how == "press") Engine.SetKey(key, true);
            if (how == "press") Engine.Step(1);
            if (how == "up" || how == "press") Engine.SetKey(key, false);
        }

        // Active scene objects whose path ends with the given name ("Panel/New game" or "New game").
        public static GameObject Find(string path)
        {
            foreach (GameObject g in Engine.SceneObjects())
            {
                if (!g.activeInHierarchy) continue;
                string p = PathOf(g.transform);
                if (p == path || p.EndsWith("/" + path)) return g;
            }
            throw new ArgumentException("no active UI control " + path);
        }

        // Moves the pointer onto a control (null: off the controls) as the EventSystem sees it: pointer exit to the
        // control it leaves, enter to the new one; the pointer is over the interface while on a control.
        static void Hover(GameObject g)
        {
            Engine.pointerOverUI = g != null;
            if (ReferenceEquals(g, s_hovered)) return;
            if (s_hovered != null) Engine.SendPointer(s_hovered, false);
            s_hovered = g;
            if (g == null) return;
            Engine.SetMousePosition(new Vector3(g.transform.position.x, g.transform.position.y, 0f));
            Engine.SendPointer(g, true);
        }

        // Clicks a control as a mouse does: the pointer moves onto it and hovers it, then, as the EventSystem does,
        // a button's onClick, a toggle flipped.
        public static void Click(string path)
        {
            GameObject g = Find(path);
            Hover(g);
            Selectable s = g.GetComponent<Selectable>();
            if (s != null && !s.interactable) s_out.WriteLine("not interactable: " + path);
            else if (g.GetComponent<UnityEngine.UI.Button>() is UnityEngine.UI.Button b) Handle(b.onClick.Invoke);
            else if (g.GetComponent<Toggle>() is Toggle t) Handle(() => t.isOn = !t.isOn);
            Engine.Step(1);
        }

        // An exception thrown by the control's handler is logged, as the EventSystem does, and the game goes on.
        static void Handle(Action handler)
        {
            try
            {
                handler();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // Sets a dropdown (index), toggle (true/false), slider (number) or input field (text, then end of edit).
        public static void Set(string path, string value)
        {
            GameObject g = Find(path);
            if (g.GetComponent<TMP_Dropdown>() is TMP_Dropdown td) { int v = int.Parse(value); Handle(() => td.value = v); }
            else if (g.GetComponent<Dropdown>() is Dropdown d) { int v = int.Parse(value); Handle(() => d.value = v); }
            else if (g.GetComponent<Toggle>() is Toggle t) { bool v = bool.Parse(value); Handle(() => t.isOn = v); }
            else if (g.GetComponent<Slider>() is Slider s) { float v = F(value); Handle(() => s.value = v); }
            else if (g.GetComponent<TMP_InputField>() is TMP_InputField ti) Handle(() => { ti.text = value; ti.onEndEdit.Invoke(value); });
            else if (g.GetComponent<InputField>() is InputField i) Handle(() => { i.text = value; i.onEndEdit.Invoke(value); });
            else throw new ArgumentException("not a settable control: " + path);
            Engine.Step(1);
        }

        // What a player reads: the text of every active, enabled UI text element, with its object's path.
        public static List<string> ScreenTexts()
        {
            List<string> lines = new List<string>();
            foreach (GameObject g in Engine.SceneObjects())
            {
                if (!g.activeInHierarchy) continue;
                foreach (Graphic t in g.GetComponents<Graphic>())
                {
                    string text = t is TMP_Text tmp ? tmp.text : t is Text ut ? ut.text : null;
                    if (t.enabled && !string.IsNullOrEmpty(text)) lines.Add(PathOf(g.transform) + ": " + text);
                }
            }
            return lines;
        }

        public static void PrintScreen()
        {
            foreach (string l in ScreenTexts()) s_out.WriteLine(l);
            s_out.WriteLine("--");
        }

        public static int PrintErrors()
        {
            foreach (string e in Engine.LoggedErrors) Console.Error.WriteLine(e);
            return Engine.LoggedErrors.Count;
        }

        static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }
    }
}
