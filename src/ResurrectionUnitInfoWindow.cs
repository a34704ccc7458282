/*
 * Shows an agent in an embedded unit panel, and hides that panel when this window is destroyed.
 */
using UnityEngine;

public class ResurrectionUnitInfoWindow : BaseInfoWindow
{
    [SerializeField]
    private UnitInfoGUI m_unitInfo;   

    public void ShowUnit(BaseAgent agent)
    {
         m_unitInfo.Show(agent, true);
    }

    void OnDestroy()
    {
        m_unitInfo.Hide();
    }
}
