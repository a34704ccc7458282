/*
 * Build button whose description appends the market prefab's base bonus as a percentage, e.g. 0.5
 * shows as 50%.
 */
using UnityEngine;

public class MarketButtonGUI : BuildingButtonGUI
{
    protected override string GetInfoText()
    {
        Market market = BuildingManager.instance.GetBuildingPrefab(m_buildingType).GetComponent<Market>();
        
        string text = base.GetInfoText();
        text += "\n";
        text += Localization.GetText("market_bonus") + " " + (market.baseBonus * 100.0f).ToString() + "%";

        return text;
    }
}
