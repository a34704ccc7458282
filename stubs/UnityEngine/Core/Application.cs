// Stand-in for UnityEngine (Unity engine core): Application, Screen, SystemLanguage. Not Unity's code; written from the game's calls.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Application
    {
        internal static string s_dataPath = Path.GetFullPath("./data");

        public static bool isPlaying { get { return true; } }
        public static bool isFocused { get { return true; } }
        /// <summary>
        /// Always English here; Unity reports the operating system's language.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        /// <summary>
        /// A data folder under the working directory, created on read; Unity gives a per-user
        /// folder named after the company and product.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(s_dataPath);
                return s_dataPath;
            }
        }

        public static void OpenURL(string url) { Engine.openedURL = url; }

        public static void Quit() { Engine.quitRequested = true; }
    }

    public sealed class Screen
    {
        internal static int s_width = 1920, s_height = 1080;

        public static int width { get { return s_width; } }
        public static int height { get { return s_height; } }
        static readonly int[] s_modes = { 1280, 720, 1366, 768, 1600, 900, 1920, 1080, 2560, 1440 };

        // The display's modes: a few common sizes and the current one, smallest first.
        public static Resolution[] resolutions
        {
            get
            {
                List<Resolution> modes = new List<Resolution> { new Resolution { width = s_width, height = s_height } };
                for (int i = 0; i < s_modes.Length; i += 2) modes.Add(new Resolution { width = s_modes[i], height = s_modes[i + 1] });
                return modes.Distinct().OrderBy(r => r.width).ThenBy(r => r.height).ToArray();
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_width = width;
            s_height = height;
            Engine.fullScreen = fullscreen;
        }
    }

    public enum SystemLanguage
    {
        Dutch = 9, English = 10, French = 14, German = 15, Hungarian = 18, Italian = 21, Japanese = 22, Korean = 23,
        Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37,
        Ukrainian = 38, ChineseSimplified = 40
    }
}
