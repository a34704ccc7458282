/*
 * Info panel element that shows construction or disassembly progress while a building is
 * unfinished and alive, plus debug controls to finish it or set its percentage. Visibility is
 * checked on each update. When it flips, the next UpdateInfo picks the label once, disassembly or
 * building, instead of setting it on every refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BuidlingProgressGUI : BuildingInfoElement
{
    [Space(10.0f)]
    [SerializeField] GameObject m_dbgFinishBuilding;
    [SerializeField] Scrollbar m_dbgBuildingPercent;

    bool m_visabilityChanged = false;

    public override void Init(BaseBuilding building)
    {
        base.Init(building);
        CheckDBGBuildingBar();
    }

    protected override void CheckVisability()
    {
        // Holds the old active state so a flip can be flagged for UpdateLocalizationId.
        bool visabilityChanged = gameObject.activeSelf;
        
        gameObject.SetActive(!m_currentBuilding.isBuild && m_currentBuilding.alive);

        if (visabilityChanged != gameObject.activeSelf)
            m_visabilityChanged = true;
    }

    public override void UpdateInfo()
    {
        base.UpdateInfo();
        UpdateLocalizationId();

        if (gameObject.activeSelf)
        {
            m_bar.Set(m_currentBuilding.buildingProgress);
            CheckDBGBuildingBar();
        }
    }

    public void CheckDBGBuildingBar()
    {
        // The debug finish control is hidden for buildings being disassembled.
        m_dbgFinishBuilding.SetActive(!m_currentBuilding.needDisassemble);
        if (!m_currentBuilding.isBuild)
            m_dbgBuildingPercent.value = m_currentBuilding.buildingProgress;
    }

    public void DBGSetBuildingPercent()
    {
        // Clamps the slider to the range 0.01 to 0.99, e.g. 1.0 becomes 0.99 and 0 becomes 0.01.
        float value = Mathf.Min(0.99f, m_dbgBuildingPercent.value);
        value = Mathf.Max(0.01f, value);
        m_currentBuilding.SetBuildingPercent(value, true, false);
    }

    void UpdateLocalizationId()
    {
        if (m_visabilityChanged)
        {
            m_visabilityChanged = false;
            // Only a change to visible sets a label; the flag is cleared either way.
            if (gameObject.activeSelf)
            {
                if (m_currentBuilding.needDisassemble)
                    m_localizedText.SetId("b_gui_disassemble");
                else
                    m_localizedText.SetId("b_gui_building");
            }
        }
    }
}
