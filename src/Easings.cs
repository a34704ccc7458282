using UnityEngine;

/// <summary>
/// Easing curves over progress p in [0, 1]: each maps 0 to 0 and 1 to 1. Functions is serialized
/// by value, so its values must stay as they are.
/// </summary>
public static class Easings
{
    public enum Functions
    {
        Linear = 0,
        QuadraticEaseOut = 2,
        CubicEaseIn = 4,
        QuarticEaseIn = 7,
        QuarticEaseOut = 8,
        BounceEaseOut = 29
    }

    public static float Interpolate(float p, Functions function)
    {
        switch (function)
        {
            case Functions.QuadraticEaseOut: return -(p * (p - 2f));
            case Functions.CubicEaseIn: return p * p * p;
            case Functions.QuarticEaseIn: return p * p * p * p;
            case Functions.QuarticEaseOut: return QuarticEaseOut(p);
            case Functions.BounceEaseOut: return BounceEaseOut(p);
            default: return p;
        }
    }

    private static float QuarticEaseOut(float p)
    {
        float f = p - 1f;
        return 1f - f * f * f * f;
    }

    /// <summary>
    /// Four parabolic bounces, breaking at 4/11, 8/11 and 9/10.
    /// </summary>
    private static float BounceEaseOut(float p)
    {
        if (p < 4f / 11f)
        {
            return 121f * p * p / 16f;
        }
        if (p < 8f / 11f)
        {
            return 363f / 40f * p * p - 99f / 10f * p + 17f / 5f;
        }
        if (p < 0.9f)
        {
            return 4356f / 361f * p * p - 35442f / 1805f * p + 16061f / 1805f;
        }
        return 54f / 5f * p * p - 513f / 25f * p + 268f / 25f;
    }
}
