/*
 * Gate controls inside a building info panel: Init binds the gate from the parent panel and syncs
 * the toggles, and the toggle callbacks open, close or lock it.
 */
using UnityEngine;
using UnityEngine.UI;

public class GateDoorGUI : MonoBehaviour
{
    [SerializeField]
    private Toggle m_lockToggle;

    [SerializeField]
    private Toggle m_openToggle;

    [SerializeField]
    private Toggle m_closeToggle;

    private Tower m_gate = null;

    void Start()
    {
        
    }

    void OnEnable()
    {
      
    }

    public void Init()
    {
        m_gate = GetComponentInParent<BuildingInfoGUI>().currentBuilding as Tower;
        // Setting without notify keeps this sync from firing DoorOpendChanged or LockChanged and
        // moving the door.
        m_lockToggle.SetIsOnWithoutNotify(m_gate.gateDoorLocked);
        m_openToggle.SetIsOnWithoutNotify(m_gate.doorOpend);
        m_closeToggle.SetIsOnWithoutNotify(!m_gate.doorOpend);
    }
        

    public void DoorOpendChanged()
    {
        if (m_openToggle.isOn)
        {
            m_gate.OpenDoor();
        }
        else
        {
            m_gate.CloseDoor();
        }
    }

    public void LockChanged()
    {
        m_gate.gateDoorLocked = m_lockToggle.isOn;
    }
}
