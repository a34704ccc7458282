/*
 * Icon for one agent being resurrected. A bar scaled on its vertical axis shows progress, and
 * hovering shows the agent's info in InfoWindow at a position supplied by the parent
 * BuildingInfoGUI.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResUnitIcon : MonoBehaviour
{
    [SerializeField]
    private Transform m_progressor;

    private BuildingInfoGUI m_buildingInfoGUI;
    private BaseAgent m_agent;

    void Start()
    {
        m_buildingInfoGUI = GetComponentInParent<BuildingInfoGUI>();
    }

    public void SetProgressPrc(float val)
    {
        // Only the upper end is clamped: 1.4 shows as a full bar, and values below zero pass
        // through unchanged.
        float tVal = Mathf.Min(1, val);
        m_progressor.localScale = new Vector3(1, tVal, 1);
    }

    public void SetAgent(BaseAgent agent)
    {
        m_agent = agent;
    }

    public void MouseOver()
    {
        InfoWindow.instance.ShowResirrectionUnitInfo(m_buildingInfoGUI.GetPosForInfo(gameObject), new Vector2(1, 1), m_agent);
    }

    public void MouseOut()
    {
        InfoWindow.instance.HideInfo();
    }

    void OnDisable()
    {
        // Hides the info window whenever the icon goes inactive, for example when its panel
        // closes.
        MouseOut();
    }
}
