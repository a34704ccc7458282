/*
 * Grid button that adds a second defensive side to a finished wall or level-1 gate and to every
 * building sharing its cell edge. UpdateState collects those buildings, prices them and records
 * the edge id. OnClick, MouseOver and MouseOut then use that stored list, so it reflects the last
 * UpdateState call. Buying needs every edge building built and alive, no dead walls on the edge,
 * and enough gold, stone and wood unless building is free.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BuildTwoSideWallButton : BuildingInfoGridButton
{

    List<BaseBuilding> m_buildingsOnEdge = new List<BaseBuilding>();
    private int gold;
    private int stone;
    private int wood;
    private int m_edgeId;

    public override void Init(BuildingInfoGUI buildingInfoGUI, BaseBuilding building)
    {
        base.Init(buildingInfoGUI, building);
        UpdateState();
    }

    public override void UpdateState()
    {
        // Starts hidden so every early return leaves the button off.
        gameObject.SetActive(false);

        if (!m_building.builded || !SunAndMoon.instance.isDay)
            return;

        // Wood fences and gate fences are excluded, as is anything that already has two sides.
        bool isWall = m_building.type != BuildingType.WOOD_FENCE && m_building.isWall && !m_building.twoSideDeffence;
        bool isGate = m_building.type != BuildingType.GATE_FENCE && m_building.isGate && !m_building.twoSideDeffence && m_building.lvl == 1; // not full wall1 gate can build 2 side wall
        if (isWall || isGate)
        {
            gameObject.SetActive(true);
            m_buildingsOnEdge = m_building.cell.GetBuildingsOnEdge(m_building);
            // The price covers all buildings on the edge at once.
            ResourceManager.instance.GetSecondSideDeffencePrice(out gold, out stone, out wood, m_buildingsOnEdge.ToArray());
        
            if (m_building.isWall)
                m_edgeId = ((BaseWallSegment)m_building).edgeId;

            if (m_building.isGate)
                m_edgeId = ((Tower)m_building).edgeId;
        }
    }

    public override void OnClick()
    {
        if (AllBuildingsOnEdgeBuilt())
        {
            // && binds tighter than ||, so free building skips all three resource checks.
            if (Game.instance.freeBuilding || ResourceManager.instance.gold >= gold && ResourceManager.instance.stone >= stone && ResourceManager.instance.wood >= wood)
            {
                // Upgrades each building on the edge, this one included.
                m_buildingsOnEdge.ForEach(delegate(BaseBuilding x) { x.BuildTwoSideWall(); });

                ResourceManager.instance.SpendGold(gold);
                ResourceManager.instance.SpendStone(stone);
                ResourceManager.instance.SpendWood(wood);
                m_buildingInfoGUI.UpdateGridButtons(true);

                gameObject.SetActive(false);
                
                m_buildingInfoGUI.UpdateGridButtons(false);
                m_building.ShowOutline(true);
                MouseOut();
            }
            else
            {
                ((GridButtonInfoWindow)InfoWindow.instance.currentInfoWindow).NoMoneyBlink();
                return;
            }
        }
        else
        {
            ((GridButtonInfoWindow)InfoWindow.instance.currentInfoWindow).NoMoneyBlink();
            return;
        }
    }

    public override void MouseOver()
    {
        base.MouseOver();

        foreach (var building in m_buildingsOnEdge)
        {
            // Only the other buildings on the edge are outlined; this building's own outline is
            // left as it is.
            if (building != m_building)
                building.ShowOutline(true);
        }
    }

    public override void MouseOut()
    {
        base.MouseOut();
        
        foreach (var building in m_buildingsOnEdge)
        {
            // Mirrors MouseOver and leaves this building's outline untouched.
            if (building != m_building)
                building.ShowOutline(false);
        }
    }

    protected override void ShowInfo()
    {
        InfoWindow.instance.ShowMenuButtonInfoPrice(GetInfoPos(), new Vector2(1.0f, 1.0f), Localization.GetText(localizationId.Trim()), gold, stone, wood);
    }

    bool AllBuildingsOnEdgeBuilt()
    {
        // The cell's dead-wall check by edge id runs first, before the collected buildings are
        // checked.
        if (m_building.cell.HaveDeadWallsOnEdge(m_edgeId))
            return false;

        foreach (var building in m_buildingsOnEdge)
        {
            if (!building.builded || building.dead)
                return false;
        }
        return true;
    }
}
