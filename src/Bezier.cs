/*
 * Evaluates a cubic Bezier curve at parameter t using the Bernstein form.
 */
using UnityEngine;

public class Bezier {

    public static Vector3 GetQubicPoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        // With t clamped, 0 gives p0, 1 gives p3, and 0.5 gives (p0 + 3p1 + 3p2 + p3) / 8.
        t = Mathf.Clamp01(t);
        float temp = 1f - t;
        return
            Mathf.Pow(temp, 3) * p0 +
            3f * t * Mathf.Pow(temp, 2) * p1 +
            3f * Mathf.Pow(t, 2) * temp * p2 +
            Mathf.Pow(t, 3) * p3;
    }
}
