/*
 * Grid button that mounts a siege weapon of the configured type on a tower, taking it from a siege
 * workshop that has one built. Hovering places a ghost copy on the tower, and leaving removes it
 * while it is unbuilt. Clicking uses up a workshop siege and builds the real one at the same spot.
 * Update calls UpdateState every frame, so visibility and interactability follow the day, the
 * tower's state and any agents on the tower top.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AddTowerSiegeButton : BuildingInfoGridButton
{
    [SerializeField] SiegeType m_type = SiegeType.BALLISTA;

    GameObject m_towerSiege;

    public override void Init(BuildingInfoGUI buildingInfoGUI, BaseBuilding building)
    {
        base.Init(buildingInfoGUI, building);
        UpdateState();
    }

    public override void UpdateState()
    {
        if (!SunAndMoon.instance.isDay)
        {
            gameObject.SetActive(false);
            // Also removes any unbuilt hover ghost when the button goes away at night.
            MouseOut();
            return;
        }

        if (m_building.isTower && m_building.builded && m_building.alive && !((Tower)m_building).haveTowerSiege)
        {
            gameObject.SetActive(true);
            // The button is shown but not interactable while an agent is on the tower top.
            m_button.interactable = !((Tower)m_building).HaveAgentOnTowerTop();
            return;
        }

        gameObject.SetActive(false);
    }

    void Update()
    {
        UpdateState();
    }

    public override void OnClick()
    {
        // Stops on non-tower buildings, since CreateSiege reads tower fields.
        if ((m_building) as Tower == null)
            return;

        SiegeWorkshop siegeWorkshop = GetSiegeWorkshop();
        // With no workshop holding a built siege of this type, the click does nothing.
        if (siegeWorkshop != null)
        {
            siegeWorkshop.TakeSiege(m_type);
            // Removes the hover ghost first, then fetches a siege from the manager and builds it
            // on this tower.
            MouseOut();

            CreateSiege();
            m_towerSiege.GetComponent<TowerSiege>().Build();
            m_buildingInfoGUI.UpdateGridButtons(true);
        }
    }

    public override void MouseOver()
    {
        base.MouseOver();
        CreateSiege();
        m_towerSiege.GetComponent<TowerSiege>().ShowGhost();
    }

    public override void MouseOut()
    {
        base.MouseOut();
        RemoveSiege();
    }

    protected override void ShowInfo()
    {
        SiegeWorkshop siegeWorkshop = GetSiegeWorkshop();
        string info = Localization.GetText(localizationId.Trim());
        info += "\n";
        // The available count is summed over all siege workshops, e.g. workshops holding 2 and 1
        // give 3.
        info += Localization.GetText("available") + " " + BuildedSiegeCount().ToString();

        if (siegeWorkshop == null)
        {
            info += "\n " + Localization.GetText("no_tower_siege");
        }

        InfoWindow.instance.ShowMenuButtonInfo(GetInfoPos(), new Vector2(1.0f, 1.0f), info);
    }

    void RemoveSiege()
    {
        // Only an unbuilt ghost is removed; a siege already built by OnClick stays in place.
        if (m_towerSiege != null && !m_towerSiege.GetComponent<TowerSiege>().built)
        {
            MyCamera.instance.scannerEffect.Hide();
            m_towerSiege.GetComponent<TowerSiege>().Remove();
        }
    }

    void CreateSiege()
    {
        Tower tower = m_building as Tower;

        m_towerSiege = TowerSiegeManager.instance.GetTowerSiege(m_type);
        // Parents the siege to the tower's level object and places it at the tower's local siege
        // position.
        m_towerSiege.transform.SetParent(tower.buildingLevel.transform);
        m_towerSiege.transform.localPosition = tower.siegePosition;
    }

    SiegeWorkshop GetSiegeWorkshop()
    {
        // Returns the first workshop that has a built siege of this type, or null.
        foreach (var building in Map.instance.GetBuildingsByType(BuildingType.SIEGE_WORKSHOP))
        {
            SiegeWorkshop siegeWorkshop = building as SiegeWorkshop;
            if (siegeWorkshop.HaveBuildedSiege(m_type))
                return siegeWorkshop;
        }
        return null;
    }

    int BuildedSiegeCount()
    {
        int count = 0;
        foreach (var building in Map.instance.GetBuildingsByType(BuildingType.SIEGE_WORKSHOP))
        {
            SiegeWorkshop siegeWorkshop = building as SiegeWorkshop;
            count += siegeWorkshop.CountBuildedSiege(m_type);
        }

        return count;
    }
}
