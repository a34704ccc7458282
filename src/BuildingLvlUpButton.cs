/*
 * Level-up button, visible only by day and while the building can still level up. A click checks
 * with ResourceManager whether the player can pay, then levels up. The button stays visible while
 * more levels remain; otherwise it hides and asks the panel to re-check all buttons. Its tooltip
 * shows the next level's gold, stone and wood, and houses use their own text id.
 */
using UnityEngine;
using Settings;

public class BuildingLvlUpButton:BuildingInfoGridButton
{
  public override void UpdateState()
  {
    gameObject.SetActive(m_building.canBeLvlUp && SunAndMoon.instance.isDay);
  }

  public override void OnClick()
  {
    // Night may have fallen since the last UpdateState, so the click is refused and the button
    // hidden.
    if(!SunAndMoon.instance.isDay) 
    { 
      gameObject.SetActive(false);
      return;
    }
    // If the player cannot pay, the current info window is cast to GridButtonInfoWindow and
    // blinks.
    if(ResourceManager.instance.CanLvlUpBuilding(m_building))
    {
      m_building.LvlUp();
      if(m_building.canBeLvlUp)
      {
        gameObject.SetActive(true);
      }
      else
      {
        MouseOut();
        gameObject.SetActive(false);
        m_buildingInfoGUI.UpdateGridButtons(true);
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
  }

  public override void MouseOut()
  {
    base.MouseOut();
  }

  protected override void ShowInfo()
  {
    var price = m_building.nextLvlPrice;
    InfoWindow.instance.ShowMenuButtonInfoPrice(GetInfoPos(), new Vector2(1,1), Localization.GetText(localizationId.Trim(), Language.NULL),price.gold, price.stone, price.wood);
  }

  protected override string localizationId
  {
    get
    {
      if(m_building.type == BuildingType.HOUSE)
      {
        return "house_lvl_up"; 
      }
      return "building_lvl_up";
    }
  }

}
