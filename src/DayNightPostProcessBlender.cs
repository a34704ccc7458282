/*
 * Places this object between two local positions by a blend value, with 0 at dayPosition and 1 at
 * nightPosition, and exposes the most recently enabled instance statically.
 */
using UnityEngine;

public class DayNightPostProcessBlender : MonoBehaviour
{
    public Vector3 dayPosition;
    public Vector3 nightPosition;

    public float lastBlend;

    private static DayNightPostProcessBlender m_instance;

    private void OnEnable()
    {
        m_instance = this;
    }

    public void SetBlend(float val)
    {
        // Lerp clamps val to 0 to 1.
        transform.localPosition = Vector3.Lerp(dayPosition, nightPosition, val);
        lastBlend = val;
    }

    public static DayNightPostProcessBlender instance
    {
        get { return m_instance; }
    }
}
