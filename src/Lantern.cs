/*
 * A lantern registers itself as a light with LightsManager in Start and unregisters on
 * destruction. SwitchLight turns its light object on or off. Placing it adds a small random turn
 * about the vertical axis.
 */
using UnityEngine;

public class Lantern : MonoBehaviour, ILight
{
    [SerializeField] private GameObject m_light;


    [SerializeField] private int m_lightRadius = 1;
    [SerializeField, Range(0, 100)] private int m_lightPercent = 50;

    /// <summary>
    /// Set by Destroy so that OnDestroy does not remove the light a second time.
    /// </summary>
    private bool m_destroyed = false;

    void Start()
    {
        LightsManager.instance.AddLight(this);
    }

    private void OnDestroy()
    {
        // Covers lanterns destroyed without an explicit Destroy call first.
        if (!m_destroyed)
            Destroy();
    }

    public void Destroy()
    {
        m_destroyed = true;

        LightsManager.instance.RemoveLight(this);
    }

    public void SwitchLight(bool val)
    {
        m_light.SetActive(val);
    }

    public void Place(Vector2Int cellPos)
    {
        // Adds a random yaw between -5 and 5 degrees to the current rotation.
        transform.localEulerAngles = transform.localEulerAngles + new Vector3(0, Random.Range(-5f, 5f), 0);
    }
}
