using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Extension forms of HandyFunctions helpers, plus Shuffle.
/// </summary>
public static class Extensions
{
    public static Vector2 XYZtoXY(this Vector3 vec)
    {
        return HandyFunctions.XYZtoXY(vec);
    }

    public static Vector3 XYtoXYZ(this Vector2 vec, float y = 0)
    {
        return HandyFunctions.XYtoXYZ(vec, y);
    }

    public static void SetLayerRecursively(this GameObject obj, string name)
    {
        HandyFunctions.SetLayerRecursively(obj, name);
    }

    /// <summary>
    /// Fisher-Yates, in place, with Unity's random.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
    }
}
