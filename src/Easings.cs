using UnityEngine;

/// <summary>
/// Easing curves over progress p in [0, 1]: each maps 0 to 0 and 1 to 1. Functions is serialized
/// by value, so its order must stay as it is.
/// </summary>
public static class Easings
{
    private const float PI = Mathf.PI;
    private const float HALF_PI = Mathf.PI / 2f;

    public enum Functions
    {
        Linear,
        QuadraticEaseIn,
        QuadraticEaseOut,
        QuadraticEaseInOut,
        CubicEaseIn,
        CubicEaseOut,
        CubicEaseInOut,
        QuarticEaseIn,
        QuarticEaseOut,
        QuarticEaseInOut,
        QuinticEaseIn,
        QuinticEaseOut,
        QuinticEaseInOut,
        SineEaseIn,
        SineEaseOut,
        SineEaseInOut,
        CircularEaseIn,
        CircularEaseOut,
        CircularEaseInOut,
        ExponentialEaseIn,
        ExponentialEaseOut,
        ExponentialEaseInOut,
        ElasticEaseIn,
        ElasticEaseOut,
        ElasticEaseInOut,
        BackEaseIn,
        BackEaseOut,
        BackEaseInOut,
        BounceEaseIn,
        BounceEaseOut,
        BounceEaseInOut
    }

    public static float Interpolate(float p, Functions function)
    {
        switch (function)
        {
            case Functions.QuadraticEaseIn: return p * p;
            case Functions.QuadraticEaseOut: return -(p * (p - 2f));
            case Functions.QuadraticEaseInOut: return p < 0.5f ? 2f * p * p : -2f * p * p + 4f * p - 1f;
            case Functions.CubicEaseIn: return p * p * p;
            case Functions.CubicEaseOut: return CubicEaseOut(p);
            case Functions.CubicEaseInOut: return p < 0.5f ? 4f * p * p * p : 0.5f * CubicEaseOut(2f * p - 1f) + 0.5f;
            case Functions.QuarticEaseIn: return p * p * p * p;
            case Functions.QuarticEaseOut: return QuarticEaseOut(p);
            case Functions.QuarticEaseInOut: return p < 0.5f ? 8f * p * p * p * p : 0.5f * QuarticEaseOut(2f * p - 1f) + 0.5f;
            case Functions.QuinticEaseIn: return p * p * p * p * p;
            case Functions.QuinticEaseOut: return QuinticEaseOut(p);
            case Functions.QuinticEaseInOut: return p < 0.5f ? 16f * p * p * p * p * p : 0.5f * QuinticEaseOut(2f * p - 1f) + 0.5f;
            case Functions.SineEaseIn: return 1f - Mathf.Cos(p * HALF_PI);
            case Functions.SineEaseOut: return Mathf.Sin(p * HALF_PI);
            case Functions.SineEaseInOut: return 0.5f * (1f - Mathf.Cos(p * PI));
            case Functions.CircularEaseIn: return 1f - Mathf.Sqrt(1f - p * p);
            case Functions.CircularEaseOut: return Mathf.Sqrt((2f - p) * p);
            case Functions.CircularEaseInOut: return p < 0.5f ? 0.5f * (1f - Mathf.Sqrt(1f - 4f * p * p)) : 0.5f * (Mathf.Sqrt((3f - 2f * p) * (2f * p - 1f)) + 1f);
            case Functions.ExponentialEaseIn: return p <= 0f ? 0f : Mathf.Pow(2f, 10f * (p - 1f));
            case Functions.ExponentialEaseOut: return ExponentialEaseOut(p);
            case Functions.ExponentialEaseInOut:
                if (p <= 0f || p >= 1f)
                {
                    return p <= 0f ? 0f : 1f;
                }
                return p < 0.5f ? 0.5f * Mathf.Pow(2f, 20f * p - 10f) : 1f - 0.5f * Mathf.Pow(2f, 10f - 20f * p);
            case Functions.ElasticEaseIn: return ElasticEaseIn(p);
            case Functions.ElasticEaseOut: return 1f - ElasticEaseIn(1f - p);
            case Functions.ElasticEaseInOut: return p < 0.5f ? 0.5f * ElasticEaseIn(2f * p) : 1f - 0.5f * ElasticEaseIn(2f - 2f * p);
            case Functions.BackEaseIn: return BackEaseIn(p);
            case Functions.BackEaseOut: return 1f - BackEaseIn(1f - p);
            case Functions.BackEaseInOut: return p < 0.5f ? 0.5f * BackEaseIn(2f * p) : 1f - 0.5f * BackEaseIn(2f - 2f * p);
            case Functions.BounceEaseIn: return 1f - BounceEaseOut(1f - p);
            case Functions.BounceEaseOut: return BounceEaseOut(p);
            case Functions.BounceEaseInOut: return p < 0.5f ? 0.5f * (1f - BounceEaseOut(1f - 2f * p)) : 0.5f * BounceEaseOut(2f * p - 1f) + 0.5f;
            default: return p;
        }
    }

    private static float CubicEaseOut(float p)
    {
        float f = p - 1f;
        return f * f * f + 1f;
    }

    private static float QuarticEaseOut(float p)
    {
        float f = p - 1f;
        return 1f - f * f * f * f;
    }

    private static float QuinticEaseOut(float p)
    {
        float f = p - 1f;
        return f * f * f * f * f + 1f;
    }

    private static float ExponentialEaseOut(float p)
    {
        return p >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * p);
    }

    /// <summary>
    /// A sine of 13/4 turns under an exponential envelope, ending at 1 when p is 1.
    /// </summary>
    private static float ElasticEaseIn(float p)
    {
        return Mathf.Sin(13f * HALF_PI * p) * Mathf.Pow(2f, 10f * (p - 1f));
    }

    /// <summary>
    /// Overshoots below 0 first: p^3 - p*sin(p*PI).
    /// </summary>
    private static float BackEaseIn(float p)
    {
        return p * p * p - p * Mathf.Sin(p * PI);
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
