/*
 * Grid button that opens or closes the door of a built, living gate or farm and swaps its icon
 * between the open and closed sprites. UpdateState caches the building both as Tower and as Farm.
 * OnClick toggles the door through whichever cast succeeded, then refreshes the icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class OpenCloseGateButton : BuildingInfoGridButton
{
    [SerializeField] private Image m_icon;

    [SerializeField] private Sprite m_openDoor;
    [SerializeField] private Sprite m_closedDoor;

    private Farm m_farm;
    private Tower m_tower;

    public override void UpdateState()
    {
        // Shown only for a built building that is not dead and is either a gate or a farm.
        // Otherwise the button is hidden and its hover state cleared.
        if (!m_building.dead && m_building.builded && (m_building.isGate || m_building.type == BuildingType.FARM))
        {
            this.gameObject.SetActive(true);

            m_tower = m_building as Tower;
            m_farm = m_building as Farm;

            UpdateCaption();
        }
        else
        {
            this.gameObject.SetActive(false);
            MouseOut();
        }
    }

    public override void OnClick()
    {
        // Door clicks are ignored while EnemyManager reports waitSpawnEnemy.
        if (EnemyManager.instance.waitSpawnEnemy)
            return;

        if (m_tower)
        {
            if (m_tower.doorOpened)
                m_tower.CloseDoor();
            else
                m_tower.OpenDoor();
        }
        
        if (m_farm)
        {
            m_farm.OpenCloseDoor();
        }

        UpdateCaption();
    }

    private void UpdateCaption()
    {
        // Defaults to open when the building is neither a Tower nor a Farm. The farm's flag is
        // inverted because it records closed rather than open.
        bool isOpened = true;
        if (m_tower)
        {
            isOpened = m_tower.doorOpened;
        }
        if (m_farm)
        {
            isOpened = !m_farm.doorClosed;
        }

        if (isOpened)
            m_icon.sprite = m_openDoor;
        else
            m_icon.sprite = m_closedDoor;
    }

    public override void MouseOver()
    {
        base.MouseOver();
    }

    public override void MouseOut()
    {
        base.MouseOut();
    }
}
