using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene registry of lanterns and other ILights. They burn while the sky is more night than day
/// (SunAndMoon.lerp above one half), so they come on halfway through dusk and go out halfway
/// through dawn.
/// </summary>
public class LightsManager : MonoBehaviour
{
    private const float NIGHT_LERP = 0.5f;

    private static LightsManager m_instance;
    public static LightsManager instance { get { return m_instance; } }

    private List<ILight> m_lights = new List<ILight>();
    private bool m_lightsOn = false;

    private void Awake()
    {
        m_instance = this;
    }

    private void Update()
    {
        bool night = SunAndMoon.instance != null && SunAndMoon.instance.lerp > NIGHT_LERP;
        if (night != m_lightsOn)
        {
            m_lightsOn = night;
            foreach (ILight light in m_lights)
            {
                light.SwitchLight(m_lightsOn);
            }
        }
    }

    /// <summary>
    /// A new light takes the current state at once.
    /// </summary>
    public void AddLight(ILight light)
    {
        if (!m_lights.Contains(light))
        {
            m_lights.Add(light);
        }
        light.SwitchLight(m_lightsOn);
    }

    public void RemoveLight(ILight light)
    {
        m_lights.Remove(light);
    }
}
