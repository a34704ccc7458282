/*
 * Grid button for repairing a destroyed building. It is offered only in daytime, and only for a
 * dead, repairable building that is not marked needHide. If ResourceManager says the repair is
 * affordable, the click pays, starts the repair, hides the button and refreshes the info panel.
 * Otherwise the current info window blinks to show the missing money.
 */
using UnityEngine;
using System;

public class RepairBuildingButton : BuildingInfoGridButton
{
    public override void UpdateState()
    {
        if (!SunAndMoon.instance.isDay)
        {
            this.gameObject.SetActive(false);
            return;
        }

        if (m_building.isRepairable && m_building.dead && !m_building.needHide)
        {
            this.gameObject.SetActive(true);
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    public override void OnClick()
    {
        // Affordability is checked first, so BuyBuildingRepair runs only when the check passes.
        if (ResourceManager.instance.CanRepairBuilding(m_building))
        {
            ResourceManager.instance.BuyBuildingRepair(m_building);

            m_building.StartRepair();
            this.gameObject.SetActive(false);

            m_buildingInfoGUI.RepairBuilding();

            m_buildingInfoGUI.UpdateGridButtons(false);

            MouseOut();
        }
        else
        {
            (InfoWindow.instance.currentInfoWindow as GridButtonInfoWindow).NoMoneyBlink();
        }
    }

    public override void MouseOver()
    {
        base.MouseOver();
    }

    protected override void ShowInfo()
    {
        PriceData p = m_building.buildingLevel.GetComponent<PriceHolder>().price;
        // Matches BuildingPriceGUI.ShowRepairPrice, so a stone price of 40 shows as 20.
        InfoWindow.instance.ShowMenuButtonInfoPrice(GetInfoPos(), new Vector2(1f, 1f), Localization.GetText(localizationId.Trim()), p.gold*0.5f, p.stone*0.5f, p.wood*0.5f); //0.5f -> 50% repairing
    }

    public override void MouseOut()
    {
        base.MouseOut();
    }
}
