/*
 * Holds a sun-and-moon reference and an icon renderer. Update checks needMove but takes no action.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlanetIcon : MonoBehaviour
{
    [SerializeField]
    private SunAndMoon m_sunAndMoon;

    [SerializeField]
    private IconRendererObject m_icon;

    void Start()
    {
        
    }
    void Update()
    {
        if(m_sunAndMoon.needMove)
        {
        }
    }
}
