// Stand-in for UnityEngine (Unity rendering and IMGUI): Gizmos, QualitySettings, Cursor, GUI,
// ScreenCapture and Resolution, holders of what is written (nothing is drawn). Not Unity's code;
// written from the game's calls.
namespace UnityEngine
{
    public sealed class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawRay(Vector3 from, Vector3 direction)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }
    }

    public sealed class QualitySettings : Object
    {
        static int s_level;

        public static void SetQualityLevel(int index)
        {
            s_level = index;
        }

        public static int GetQualityLevel()
        {
            return s_level;
        }
    }

    public enum CursorMode
    {
        Auto = 0
    }

    public enum CursorLockMode
    {
        Confined = 2
    }

    public class Cursor
    {
        public static CursorLockMode lockState { get; set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
        }
    }

    public class GUI
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawTexture(Rect position, Texture image)
        {
        }
    }

    public static class ScreenCapture
    {
        /// <summary>
        /// No file is written here, unlike Unity, which saves a PNG of the rendered frame under the
        /// given name.
        /// </summary>
        public static void CaptureScreenshot(string filename)
        {
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }
}
