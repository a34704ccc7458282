/*
 * Barrack unit panel. It shows the melee or ranged button group for the selected building, binds
 * those buttons to it, and refreshes their counts when the building creates a unit or the queue
 * changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreateUnitGUI : MonoBehaviour
{
    [SerializeField] private GameObject m_meleeUnitsButtons;
    [SerializeField] private GameObject m_rangedUnitsButtons;
    private UnitIconGUI[] m_buyUnitButtons = new UnitIconGUI[0];
    private MilitaryBuilding m_building;

    private void OnDisable()
    {
        RemoveCallback();
    }

    public void UpdateInfo()
    {

    }

    private void RemoveCallback()
    {
        if (m_building)
        {
            m_building.onUnitCreate -= OnUnitCreated;
        }
    }

    /// <summary>
    /// Unsubscribes from the previous building before subscribing to the new one, so only one
    /// building's unit events refresh these buttons. Any type other than BARRACK_MELLEE uses the
    /// ranged buttons. With a null building, the previous buttons stay and get a null barrack.
    /// </summary>
    public void SetBuilding(MilitaryBuilding building)
    {
        if (m_building != null)
        {
            RemoveCallback();
        }

        m_building = building;

        if (building)
        {
            if (building.type == BuildingType.BARRACK_MELLEE)
            {
                m_buyUnitButtons = m_meleeUnitsButtons.GetComponentsInChildren<UnitIconGUI>(true);
            }
            else
            {
                m_buyUnitButtons = m_rangedUnitsButtons.GetComponentsInChildren<UnitIconGUI>(true);
            }

            m_meleeUnitsButtons.SetActive(building.type == BuildingType.BARRACK_MELLEE);
            m_rangedUnitsButtons.SetActive(building.type == BuildingType.BARRACK_RANGED);

            m_building.onUnitCreate += OnUnitCreated;
        }

        foreach (var b in m_buyUnitButtons)
        {
            b.barrack = building;
            b.InitUnitButtons();
        }
    }

    public void AddUnit(UnitIconGUI button)
    {
        // A left release queues the squad and a right release removes it. Either way, the button's
        // count is refreshed.
        if (Input.GetMouseButtonUp(0))
        {
            m_building.AddUnitToQueue(button.m_squadType);
        }
        else if (Input.GetMouseButtonUp(1))
        {
            m_building.RemoveUnitFromQueue(button.m_squadType);
        }

        button.UpdateUnitsCount();
    }

    public void UpdateUnitsCount()
    {
        foreach (var button in m_buyUnitButtons)
        {
            button.UpdateUnitsCount();
        }
    }

    private void OnUnitCreated(Agent agent)
    {
        UpdateUnitsCount();
    }
}
