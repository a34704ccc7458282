/*
 * Gate lock toggle, shown by day for gates, whose building is cast to Tower. A click flips
 * gateDoorLocked, and the caption reads "locked" or "not locked". With no tower stored, the
 * caption defaults to "locked".
 */
using UnityEngine;
using Settings;
using TMPro;
using System;//Action

public class LockDoorButton:BuildingInfoGridButton
{
  [SerializeField] private TMP_Text m_caption;
  Tower m_tower;

  public override void UpdateState()
  {
    if(!SunAndMoon.instance.isDay) 
    { 
      gameObject.SetActive(false);
      return;
    }
    if(m_building.isGate)
    {
      gameObject.SetActive(true);
      m_tower = (Tower)m_building;
      UpdateCaption();
      return;
    }
    gameObject.SetActive(false);
  }

  public override void OnClick()
  {
    // Unity's bool conversion on the Tower also treats a destroyed object as false.
    if(m_tower)
    {
      m_tower.gateDoorLocked = !m_tower.gateDoorLocked;
    }
    UpdateCaption();
  }

  private void UpdateCaption()
  {
    bool val = true;
    if(m_tower)
    {
      val = m_tower.gateDoorLocked;
    }
    if(val)
    {
      m_caption.text = "locked";
    }
    else
    {
      m_caption.text = "not locked";
    }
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
