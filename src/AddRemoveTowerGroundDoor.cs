/*
 * Grid button on a building's info panel that toggles the ground door of a finished wood or stone
 * tower during the day. Hovering reveals the building's door arrow children and leaving hides them
 * again; MouseOut works on the array cached by the last MouseOver.
 */
using UnityEngine;
using UnityEngine.UI;

public class AddRemoveTowerGroundDoor : BuildingInfoGridButton
{
    public override void UpdateState()
    {
        // Night hides the button before the tower type is even checked.
        if (!SunAndMoon.instance.isDay)
        {
            gameObject.SetActive(false);
            return;
        }
            
        if (m_building.type == BuildingType.TOWER_WOOD || m_building.type == BuildingType.TOWER_STONE)
        {
            if (m_building.builded)
            {
                gameObject.SetActive(true);
                return;
            }
        }

        gameObject.SetActive(false);
    }

    public override void OnClick()
    {
        Tower tower = (Tower)m_building;
        // Flips the current door state, then refreshes the tower's graph and the parent of its
        // child agents after the change.
        tower.ShowGroundDoor(!tower.groundDoor);
        tower.UpdateGraph(false);
        tower.RestoreChildAgentsParent();
    }

    BuildingDoorArrow[] m_doorArrows;

    public override void MouseOver()
    {
        base.MouseOver();

        // Passing true includes inactive children, which matters because MouseOut leaves the
        // arrows inactive.
        m_doorArrows = m_building.GetComponentsInChildren<BuildingDoorArrow>(true);
        if (m_doorArrows != null)
        {
            foreach (BuildingDoorArrow doorArrow in m_doorArrows)
                doorArrow.gameObject.SetActive(true);
        }
    }

    public override void MouseOut()
    {
        if (m_doorArrows != null)
        {
            foreach (BuildingDoorArrow doorArrow in m_doorArrows)
                doorArrow.gameObject.SetActive(false);
        }
        
        base.MouseOut();
    }
}
