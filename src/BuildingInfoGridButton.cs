/*
 * Base for the action buttons in the building panel's grid. Init stores the panel, building and
 * Button, then calls UpdateState, which subclasses override to show or hide themselves. Hover
 * shows a localized tooltip at a position the panel supplies, and a click hides it.
 */
#pragma warning disable 0219
#pragma warning disable 0162
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using Settings;

public class BuildingInfoGridButton:MonoBehaviour
{
  [SerializeField] protected string m_localizationId = "";
  protected BaseBuilding     m_building;
  protected BuildingInfoGUI  m_buildingInfoGUI;
  protected Button           m_button;

  public virtual void Init(BuildingInfoGUI buildingInfoGUI,BaseBuilding building)
  {
    m_button = GetComponent<Button> ();
    m_building = building;
    m_buildingInfoGUI = buildingInfoGUI;
    UpdateState();
  }

  public virtual void UpdateState()
  {

  }

  public virtual void OnClick()
  {
    MouseOut();
  }

  public virtual void MouseOver()
  {
    ShowInfo();
  }

  protected virtual string localizationId
  {
    get{return m_localizationId;}
  }

  public virtual void MouseOut()
  {
    InfoWindow.instance.HideInfo();
  }

  protected virtual void ShowInfo()
  {
    Vector2 vec2 = GetInfoPos();  
    // The id is trimmed before lookup, so stray spaces in the serialized value do not affect it.
    InfoWindow.instance.ShowMenuButtonInfo(vec2, new Vector2(1,1), Localization.GetText(localizationId.Trim(), Language.NULL));
  }

  protected  Vector3 GetInfoPos()
  {
    return m_buildingInfoGUI.GetPosForInfo(gameObject);
  }
}
