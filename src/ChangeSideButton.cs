/*
 * Flips the side of a wall or gate together with the rest of its edge; shown by day for walls and
 * gates only. UpdateState records the edge id and gathers the edge's buildings. A click flips and
 * outlines each of them only when the cell has no dead walls on that edge and every building is
 * built and alive. Otherwise the info window blinks.
 */
using UnityEngine;
using System.Collections.Generic;
using Settings;
using System;//Action

public class ChangeSideButton:BuildingInfoGridButton
{
  private List<BaseBuilding> m_buildingsOnEdge = new List<BaseBuilding>();
  private int m_edgeId;
  public override void UpdateState()
  {
    if(!SunAndMoon.instance.isDay) 
    { 
      gameObject.SetActive(false);
      return;
    }
    if(m_building.isWall || m_building.isGate)
    {
      gameObject.SetActive(true);
      if(m_building.isWall)
      {
        m_edgeId = ((BaseWallSegment)m_building).edgeId;
      }
      if(m_building.isGate)
      {
        // A gate is read as a Tower and a wall as a BaseWallSegment to get the edge id.
        m_edgeId = ((Tower)m_building).edgeId;
      }
      m_buildingsOnEdge = m_building.cell.GetBuildingsOnEdge(m_building, false);
      return;
    }
    gameObject.SetActive(false);
  }

  public override void OnClick()
  {
    if(AllBuildingsOnEdgeBuilt())
    {
      foreach(var b in m_buildingsOnEdge)
      {
        b.ChangeSide();
        b.ShowOutline(true);
      }
    }
    else
    {
      ((GridButtonInfoWindow)InfoWindow.instance.currentInfoWindow).NoMoneyBlink();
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

  private bool AllBuildingsOnEdgeBuilt()
  {
    if(m_building.cell.HaveDeadWallsOnEdge(m_edgeId))
      return false;
    foreach(var b in m_buildingsOnEdge)
    {
      if(!b.builded || b.dead)
      {
        return false;
      }
    }
    return true;
  }
}
