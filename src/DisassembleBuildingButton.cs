/*
 * Tears down a building, or every building on the edge for walls and gates, when the game allows
 * disassembly. It stays hidden at night, for castles, for NEUTRAL_EASY and for buildings already
 * marked for disassembly. A click removes outlines, disassembles the group and closes the whole
 * panel. The tooltip shows half of each edge building's price for walls and gates, or otherwise
 * the level's PriceHolder price.
 */
using UnityEngine;
using Settings;
using System.Collections.Generic;
using System;//Action

public class DisassembleBuildingButton:BuildingInfoGridButton
{
  private List<BaseBuilding> m_buildingsOnEdge = new List<BaseBuilding>();
  public override void Init(BuildingInfoGUI buildingInfoGUI,BaseBuilding building)
  {
    base.Init(buildingInfoGUI, building);
    // base.Init has already run UpdateState, so it runs twice here.
    UpdateState();
  }

  public override void UpdateState()
  {
    if(!Game.instance.m_canDisassembleBuildings)
    {
      gameObject.SetActive(false);
      return;
    }
    if(m_building.needDisassemble || m_building.type == BuildingType.CASTLE || m_building.type == BuildingType.NEUTRAL_EASY || !SunAndMoon.instance.isDay)
    {
      gameObject.SetActive(false);
      return;
    }
    if(m_building.isWall || m_building.isGate)
    {
      // Passes true where the upgrade and side buttons pass false.
      m_buildingsOnEdge = m_building.cell.GetBuildingsOnEdge(m_building, true);
    }
    else
    {
      m_buildingsOnEdge = new List<BaseBuilding>{m_building};
    }
    gameObject.SetActive(true);
  }

  public override void OnClick()
  { 
    // UpdateState puts at least the building itself in the list for non-wall types. The else
    // branch is reached only when the edge query came back empty or the list was never filled.
    if(m_buildingsOnEdge.Count > 0)
    {
      foreach(var b in m_buildingsOnEdge)
      {
        b.ShowOutline(false);
        b.Disassemble();
      }
    }
    else
    {
      SelectionManager.instance.ResetSelection();
      m_building.Disassemble();
    }
    gameObject.SetActive(false);
    // The panel closes because the building it showed is going away; Hide drops the subscriptions
    // and the current building.
    m_buildingInfoGUI.Hide();
  }

  public override void MouseOver()
  {
    base.MouseOver();
  }

  public override void MouseOut()
  {
    base.MouseOut();
    foreach(var b in m_buildingsOnEdge)
    {
      if(b!=m_building)
      {
        b.ShowOutline(false);
      }
    }
  }
  protected override void ShowInfo()
  {
    // The base plain tooltip is shown first, then the priced one below.
    base.ShowInfo();
    float gold  = 0;
    float stone = 0;
    float wood  = 0;
    if(m_building.isWall || m_building.isGate)
    {
      for(int i = 0;i<m_buildingsOnEdge.Count; ++i)
      {
        var price = m_buildingsOnEdge[i].GetPrice(m_buildingsOnEdge[i].buildingStats);
        // For example, two edge pieces costing 10 gold each give 10 gold in total.
        gold  +=price.price*0.5f;
        stone +=price.stone*0.5f;
        wood  +=price.wood*0.5f;
      }
    }
    else
    {
      var price = m_building.buildingLevel.GetComponent<PriceHolder>().price;
      gold = price.gold;
      stone = price.stone;
      wood = price.wood;
    }
    InfoWindow.instance.ShowMenuButtonInfoPrice(GetInfoPos(), new Vector2(1,1), Localization.GetText(localizationId.Trim(), Language.NULL), gold, stone, wood);
  }
}
