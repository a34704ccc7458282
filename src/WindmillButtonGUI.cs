/*
 * Build button whose description appends the windmill prefab's wheat bonus as a percentage, e.g.
 * 0.25 shows as 25%.
 */
using UnityEngine;

public class WindmillButtonGUI : BuildingButtonGUI
{
    protected override string GetInfoText()
    {
        Windmill windmill = BuildingManager.instance.GetBuildingPrefab(m_buildingType).GetComponent<Windmill>();
        
        string text = base.GetInfoText();
        text += "\n";
        text += Localization.GetText("windmill_wheat_bonus") + " " + (windmill.wheatBonus * 100.0f).ToString() + "%";

        return text;
    }
}
