/*
 * Grid button that disassembles the siege weapon on a tower. It is shown only when the building is
 * a Tower whose haveTowerSiege is set. Its hover info lists half of the siege's price.
 */
using UnityEngine;
using System;

public class RemoveTowerSiegeButton : BuildingInfoGridButton
{
    private Tower m_tower;

    public override void Init(BuildingInfoGUI buildingInfoGUI, BaseBuilding building)
    {
        base.Init(buildingInfoGUI, building);
    }

    public override void UpdateState()
    {
        base.UpdateState();
        m_tower = m_building as Tower;

        this.gameObject.SetActive(m_tower && m_tower.haveTowerSiege);
    }

    public override void OnClick()
    {
        base.OnClick();
        
        // Uses the first TowerSiege found under the tower, then refreshes the grid buttons so
        // their states reflect the removal.
        m_tower.GetComponentInChildren<TowerSiege>().Disassemble();
        
        m_buildingInfoGUI.UpdateGridButtons(true);
    }

    public override void MouseOver()
    {
        base.MouseOver();
    }

    protected override void ShowInfo()
    {
        PriceData p = m_tower.GetComponentInChildren<TowerSiege>().GetComponent<PriceHolder>().price;
        InfoWindow.instance.ShowMenuButtonInfoPrice(GetInfoPos(), new Vector2(1f, 1f), Localization.GetText(localizationId.Trim()), p.gold*0.5f, p.stone*0.5f, p.wood*0.5f); //0.5f -> 50% returning
    }
}
