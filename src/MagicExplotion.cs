/*
 * Dims a light over the particle system's longest start lifetime, reading both lifetime and
 * starting intensity once in Start.
 */
using UnityEngine;

public class MagicExplotion : MonoBehaviour
{
    private float m_maxTime = 1f;
    private float m_maxIntensity = 1f;
    private float m_currTime;

    [SerializeField] Light m_light;
    [SerializeField] Easings.Functions m_lightDecreesFunction;
    [SerializeField] ParticleSystem m_mainSystem;

    private void Start()
    {
        m_maxTime = m_mainSystem.main.startLifetime.constantMax;
        m_maxIntensity = m_light.intensity;
    }

    void Update()
    {
        m_currTime += Time.deltaTime;

        // Progress clamps at zero; halfway (0.5 of 1 second) feeds 0.5 into the easing, scaled by
        // starting intensity.
        m_light.intensity = Easings.Interpolate(1f - Mathf.Min(1f, m_currTime / m_maxTime), m_lightDecreesFunction) * m_maxIntensity;
    }
}
