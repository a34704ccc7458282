/*
 * Upgrade button for walls, gates and towers. By day, UpdateState collects the group that is
 * upgraded together, either the tower alone or every building on the wall's edge. It also caches
 * the group's combined gold, stone and wood price, which the tooltip and click reuse. A click
 * upgrades the whole group only when all of it is built and the player can pay or free building is
 * on. It then spends the cached price, and finally either recomputes the price or hides the
 * button.
 */
using UnityEngine;
using System.Collections.Generic;
using Settings;
using System;//Action

public class BuildingUpgradeButton:BuildingInfoGridButton
{

  [SerializeField] private string m_wallFenceToWoodId = "";
  [SerializeField] private string m_wallWoodToStoneId = "";
  [SerializeField] private string m_towerWoodToStoneId = "";
  /// <summary>
  /// Filled by UpdateState. Hover outlines every member except the selected building itself.
  /// </summary>
  private List<BaseBuilding> m_buildingsOnEdge = new List<BaseBuilding>();
  private float gold;
  private float stone;
  private float wood;
  public override void UpdateState()
  {
    if(!SunAndMoon.instance.isDay) 
    { 
      gameObject.SetActive(false);
      return;
    }
    if(m_building.isWall || m_building.isGate || m_building.isTower)
    {
      if(!m_building.canBeUpgraded)
      {
        gameObject.SetActive(false);
        return;
      }
      if(m_building.isTower)
      {
        m_buildingsOnEdge = new List<BaseBuilding>{m_building};
      }
      else
      {
        m_buildingsOnEdge = m_building.cell.GetBuildingsOnEdge(m_building, false);
      }
      ResourceManager.instance.GetUpgradeBuildingsPrice(out gold, out stone, out wood, m_buildingsOnEdge.ToArray());
      // Only the two wall types swap the text id. The serialized field is overwritten, so the
      // chosen id stays for later tooltips.
      if(m_building.type == BuildingType.WOOD_FENCE)
        m_localizationId = m_wallFenceToWoodId;
      if(m_building.type == BuildingType.WOOD_WALL)
        m_localizationId = m_wallWoodToStoneId;
      gameObject.SetActive(true);
      return;
    }
    gameObject.SetActive(false);
  }

  public override void OnClick()
  {
    if(AllBuildingsOnEdgeBuilt())
    {
      // Free building skips only the affordability test; the Spend calls below run in both cases.
      if( Game.instance.freeBuilding || (ResourceManager.instance.gold >= gold && ResourceManager.instance.stone >= stone && ResourceManager.instance.wood >= wood ))
      {
        // Every building in the group is upgraded, not just the selected one.
        m_buildingsOnEdge.ForEach(x => x.Upgrade());
        m_building.ShowOutline(true);
        ResourceManager.instance.SpendGold(gold);
        ResourceManager.instance.SpendStone(stone);
        ResourceManager.instance.SpendWood(wood);
        MouseOut();
      }
      else
      {
        ((GridButtonInfoWindow)InfoWindow.instance.currentInfoWindow).NoMoneyBlink();
        return;
      }
    }
    // Also reached when some group member is not built. Then nothing is upgraded, and the button
    // only refreshes or hides.
    if(m_building.canBeUpgraded)
    {
      // Re-shows the tooltip and outlines that MouseOut removed, then reprices the same group in
      // its new state.
      MouseOver();
      ResourceManager.instance.GetUpgradeBuildingsPrice(out gold, out stone, out wood, m_buildingsOnEdge.ToArray());
    }
    else
    {
      gameObject.SetActive(false);
      m_buildingInfoGUI.UpdateGridButtons(true);
    }
  }
  public override void MouseOver()
  {
    base.MouseOver();
    foreach(var b in m_buildingsOnEdge)
    {
      if(b!=m_building)
      {
        b.ShowOutline(true);
      }
    }
  }
  /// <summary>
  /// Returns true for an empty group.
  /// </summary>
  private bool AllBuildingsOnEdgeBuilt()
  {
    foreach(var b in m_buildingsOnEdge)
    {
      if(!b.isBuild)
      {
        return false;
      }
    }
    return true;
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
    InfoWindow.instance.ShowMenuButtonInfoPrice(GetInfoPos(), new Vector2(1,1), Localization.GetText(localizationId.Trim(), Language.NULL), gold, stone, wood);
  }
  
}
