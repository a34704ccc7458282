/*
 * Drives the info panel for one selected building. Show binds a BaseBuilding and subscribes to its
 * data, health and built events. It also makes one health bar per active door, initialises every
 * grid button under this object, and turns on the sub-panels that fit the building's type and
 * built state. From then on, the building's events push refreshes into UpdateInfo, UpdateHealth
 * and BuildingBuilt. Hide is the counterpart: it removes those subscriptions, destroys the door
 * bars and clears the current building. Show does not unsubscribe from an earlier building itself,
 * so Hide has to run between two buildings.
 */
using TMPro;
using UnityEngine;

using System.Collections.Generic;
using System;//Action

public class BuildingInfoGUI:InfoGUI
{
[SerializeField] private TMP_Text m_name;
[SerializeField][Space(10)][Space(10)]private WorkersCountGUI   m_workersCountGUI;//Number of vorkers GUI
[SerializeField]private NewWorkerGUI     m_newWorkerGUI;
[SerializeField]private BuidlingProgressGUI  m_buidlingProgressGUI;//Building Progress GUI

[SerializeField]private TMP_Text         m_healthVal;//Building Health's GUI
[SerializeField]private SimpleProgressBar    m_healtProgressBar;//Building Health's GUI

[SerializeField]private GameObject          m_doorsHealth;
[SerializeField]private Transform           m_doorsHealthList;
[SerializeField]private GameObject          m_doorHealthTemplate;


[SerializeField][Space(10)]private CreateUnitGUI    m_createUnitGUI;//Create unit GUI
[SerializeField]private ResUnitsGUI      m_resUnitsGUI;
[SerializeField]private MarketResourcesGUI m_marketResGUI;
[SerializeField]private NeutralDenGUI      m_neutralDenGUI;//Neutral spawner GUI
[SerializeField]private CreateSiegeGUI     m_siegeGUI;
[SerializeField]private TreasuryGUI        m_treasuryGUI;

[SerializeField]private GameObject         m_buttonsGrid;
[SerializeField]private RectTransform      m_menusTransform;
/// <summary>
/// Found on the first Show, including inactive children, and reused for every later building.
/// </summary>
private BuildingInfoGridButton[]           m_gridButtons;
/// <summary>
/// Pairs each shown door with its cloned bar. UpdateDoorsHealth searches it by door, and Hide
/// destroys the bars and empties it.
/// </summary>
[Space(10)]private List<KeyValuePair<BuildingDoor, SimpleProgressBar>> m_doorsHPBars = new List<KeyValuePair<BuildingDoor, SimpleProgressBar>>();

private BaseBuilding       m_currentBuilding;
/// <summary>
/// Set by the pointer enter/exit handlers below, so the debug percent setter acts only while the
/// pointer is over the progress bar.
/// </summary>
private bool               m_mouseOverBuildingProgress = false;

public BaseBuilding currentBuilding{get{return m_currentBuilding;}}

public void Show(BaseBuilding building)
{
  m_isShown = true;
  gameObject.SetActive(true);
  m_currentBuilding = building;
 
  m_newWorkerGUI.Init(m_currentBuilding);
  m_buidlingProgressGUI.Init(m_currentBuilding);
  
  if(m_gridButtons==null)
  {
    m_gridButtons = transform.GetComponentsInChildren<BuildingInfoGridButton>(true);
  }
  //Subscribe on events:
  //1. Data was changed
  m_currentBuilding.onDataForGUIChanged += UpdateInfo;
  //2. On health changed
  m_currentBuilding.onHealthChanged += UpdateHealth;
  //3. On state changed
  m_currentBuilding.onBuilt += BuildingBuilt;
  
  //Doors's health
  m_doorHealthTemplate.SetActive(false);
  // The container shows whenever the building reports doors, but bars are made only for doors
  // whose own GameObject is active.
  m_doorsHealth.SetActive(building.doorsCount > 0);
  m_doorsHPBars.Clear();
  foreach(var door in building.doors)
  {
    if(door.gameObject.activeSelf)
    {
      var doorHPGUI = Instantiate(m_doorHealthTemplate, m_doorsHealthList);
      // The template was switched off just above, so each copy starts inactive and has to be
      // turned on here.
      doorHPGUI.SetActive(true);
      KeyValuePair<BuildingDoor, SimpleProgressBar> pair = new KeyValuePair<BuildingDoor, SimpleProgressBar>(door, doorHPGUI.GetComponent<SimpleProgressBar> ());
      m_doorsHPBars.Add(pair);
      door.onHealthChanged += UpdateDoorsHealth;
      // Fills the new bar at once instead of waiting for the door's first health event.
      UpdateDoorsHealth(door);
    }
  }
  //Building's Grid Buttons
  m_buttonsGrid.SetActive(true);
  for(var i = 0;i<m_gridButtons.Length;++i)
  { 
    // Each button's Init also runs its UpdateState, which may hide the button.
    m_gridButtons[i].Init(this, building);
 
  }
  // Buttons re-evaluate once all of them know the building, and health is set instantly, without
  // animation, for the first frame.
  UpdateGridButtons(true);
  UpdateHealth(true);
  ShowGUIs();
  UpdateInfo();
}

/// <summary>
/// Sizes this panel to the summed height of the menus container's active children. For example,
/// active children 120 and 80 tall give 200; inactive children count for nothing.
/// </summary>
private void UpdateHeight()
{
  float summHeight = 0;
  var tr = m_menusTransform;
  int childCount = tr.childCount;
  for(int i=0;i<childCount;++i)
  {
    var child = tr.GetChild(i);
    if(child.gameObject.activeSelf)
    {
      summHeight+=child.GetComponent<RectTransform>().rect.height;
    }
  }
  // sizeDelta is a struct copy, so only writing it back applies the new height.
  var sizeDelta = GetComponent<RectTransform>().sizeDelta;
  sizeDelta.y = summHeight;
  GetComponent<RectTransform>().sizeDelta = sizeDelta;
}

private void Update()
{

}

/// <summary>
/// The unit panel is active only for a finished MilitaryBuilding. Other types pass null to it.
/// </summary>
private void ConfigMilitaryBuilding()
{
  m_createUnitGUI.gameObject.SetActive( m_currentBuilding.isBuild && (m_currentBuilding as MilitaryBuilding) != null );
  
  if(m_currentBuilding as MilitaryBuilding != null)
  {
    m_createUnitGUI.SetBuilding(m_currentBuilding as MilitaryBuilding);
  }
  else
  { 
    m_createUnitGUI.SetBuilding(null);
  }
}

/// <summary>
/// The church, market, siege and treasury methods share one pattern: the panel is active only for a
/// finished building of the matching type, and the building cast to that class goes to the panel's
/// Show.
/// </summary>
private void ShowChurchGUI()
{
  if(m_currentBuilding.isBuild && m_currentBuilding.type == BuildingType.CHURCH)
  {
    m_resUnitsGUI.gameObject.SetActive(true);
    m_resUnitsGUI.Show(m_currentBuilding as Church);
  }
  else
  {
    m_resUnitsGUI.gameObject.SetActive(false);
  }
}

private void ShowMarketGUI()
{
  if(m_currentBuilding.isBuild && m_currentBuilding.type == BuildingType.MARKET)
  {
    m_marketResGUI.gameObject.SetActive(true);
    m_marketResGUI.Show(m_currentBuilding as Market);
  }
  else
  {
    m_marketResGUI.gameObject.SetActive(false);
  }
}

private void ShowSiegeGUI()
{
  if(m_currentBuilding.isBuild && m_currentBuilding.type == BuildingType.SIEGE_WORKSHOP)
  {
    m_siegeGUI.gameObject.SetActive(true);
    m_siegeGUI.Show(m_currentBuilding as SiegeWorkshop);
  }
  else
  {
    m_siegeGUI.gameObject.SetActive(false);
  }
}

private void ShowNeutralDenGUI()
{
  // The neutral spawner panel is always hidden here, whatever the building.
  m_neutralDenGUI.gameObject.SetActive(false);
}

private void  ShowWorkerGUI()
{
  // Requires a finished building with at least one worker slot.
  if(m_currentBuilding.isBuild &&  m_currentBuilding.maxWorkers > 0)
  {
    m_workersCountGUI.gameObject.SetActive(true);
    m_workersCountGUI.Show(m_currentBuilding); 
  }
  else
  {
    m_workersCountGUI.gameObject.SetActive(false);
  }
}

private void ShowTreasuryGUI()
{
  if(m_currentBuilding.isBuild && m_currentBuilding.type == BuildingType.TREASURY)
  {
    m_treasuryGUI.gameObject.SetActive(true);
    m_treasuryGUI.Show(m_currentBuilding as Treasury); 
  }
  else
  {
    m_treasuryGUI.gameObject.SetActive(false);
  }
}

private void ShowGUIs()
{ 
  // Runs on Show and again from BuildingBuilt, because every panel here depends on isBuild.
  ConfigMilitaryBuilding();
  ShowChurchGUI();
  ShowMarketGUI();
  ShowSiegeGUI();
  ShowNeutralDenGUI();
  ShowWorkerGUI();
  ShowTreasuryGUI();
}

/// <summary>
/// Handler for the building's onBuilt event. It ignores its argument and uses m_currentBuilding,
/// then re-runs panel selection and button states now that isBuild has changed.
/// </summary>
private void BuildingBuilt(BaseBuilding building)
{
  m_createUnitGUI.gameObject.SetActive( m_currentBuilding.isBuild && (m_currentBuilding as MilitaryBuilding) != null );
  m_marketResGUI.gameObject.SetActive( m_currentBuilding.isBuild && (m_currentBuilding as Market) != null );
  ShowGUIs();
  UpdateGridButtons(true);
}

/// <summary>
/// Removes exactly what Show added. Door unsubscription covers all doors, including inactive ones
/// that never got a bar.
/// </summary>
public override void Hide()
{
  base.Hide();
  if(m_currentBuilding!=null)
  {
    foreach(var door in m_currentBuilding.doors)
    {
      door.onHealthChanged -= UpdateDoorsHealth;
    }
    m_currentBuilding.onDataForGUIChanged -= UpdateInfo;
    m_currentBuilding.onHealthChanged -= UpdateHealth;
    m_currentBuilding.onBuilt         -= BuildingBuilt;
    m_currentBuilding                  = null;
  }
  foreach(var hpBar in m_doorsHPBars)
  {
    // Destroys only the clones; the template stays.
    Destroy(hpBar.Value.gameObject);
  }
  m_doorsHPBars.Clear();
  m_isShown = false;
}

public override void UpdateInfo()
{
  //set building name
  base.UpdateInfo();
  if(m_currentBuilding != null)
  { 
    // Towers and wall segments take their name from the current level's localization id, and other
    // buildings from their own id.
    if(m_currentBuilding as Tower != null || m_currentBuilding as BaseWallSegment != null)
    {
      (m_name.GetComponent<LocalizedText>()).SetId(m_currentBuilding.buildingLevel.localizationId);
    }
    else
    {
      (m_name.GetComponent<LocalizedText>()).SetId(m_currentBuilding.localizationId);
    }
  }
  //update workers info
  m_workersCountGUI.UpdateInfo();
  
  //updating peasant GUI
  m_newWorkerGUI.UpdateInfo();
  
  //update building progress
  m_newWorkerGUI.UpdateInfo();
  m_buidlingProgressGUI.UpdateInfo();
  
  //Market
  if(m_currentBuilding != null && m_currentBuilding.isBuild && (m_currentBuilding as Market != null) )
  {
    m_marketResGUI.UpdateInfo();
  }
  
  //Military Building
  if(m_currentBuilding as MilitaryBuilding != null)
  {
    m_createUnitGUI.UpdateInfo();
  }
}

/// <summary>
/// With updateState true, each button re-runs UpdateState and so may show or hide itself. Buttons
/// call this after an action changes what is possible.
/// </summary>
public void UpdateGridButtons(bool updateState = false)
{
  int c = 0;
  for(int i=0;i<m_gridButtons.Length;++i)
  {
    if(updateState)
    {
      m_gridButtons[i].UpdateState();
    }
    if(m_gridButtons[i].gameObject.activeSelf)
      ++c;
  }
}

/// <summary>
/// Event adapter: health changes from the building animate the bar rather than setting it
/// instantly.
/// </summary>
private void UpdateHealth(AliveObject obj)
{
  UpdateHealth(false);
}

private void UpdateHealth(bool instant)
{
  if(m_currentBuilding!=null)
  {
    // Health is truncated to an int for display; for example, 73.6 shows as 73.
    m_healthVal.text = ((int)m_currentBuilding.health).ToString()+"/"+m_currentBuilding.maxHealth.ToString();
    // The bar takes the ratio, for example 50 of 200 gives 0.25.
    m_healtProgressBar.Set(m_currentBuilding.health/m_currentBuilding.maxHealth, instant);
    // On death every button re-runs UpdateState.
    if(m_currentBuilding.dead)
    {
      UpdateGridButtons(true);
    }
  }
}

private void UpdateDoorsHealth(AliveObject obj)
{
  // Linear search by door. A miss returns a default pair whose Key is null, which the check below
  // detects.
  var hpBar = m_doorsHPBars.Find(x => x.Key == obj);
  if(hpBar.Key!=null)
  {
    hpBar.Value.Set(hpBar.Key.health/hpBar.Key.maxHealth, true);
  }
}

public void RepairBuilding()
{
  
}

/// <summary>
/// Debug shortcut: starts construction, then feeds the whole building time in one call before
/// refreshing the panel.
/// </summary>
public void DBGFinishBuilding()
{
  //FinishBuilding
  m_currentBuilding.StartBuildingProcess();
  m_currentBuilding.UpdateBuildingProcess(m_currentBuilding.buildingTime, true);
  UpdateInfo();
}

public void DBGSetBuildingPercent()
{
  if(m_mouseOverBuildingProgress)
    m_buidlingProgressGUI.DBGSetBuildingPercent();
}
public void MouseOverDBGBuildingProgress()
{
  m_mouseOverBuildingProgress = true;
}

public void MouseOutDBGBuildingProgress()
{
  m_mouseOverBuildingProgress = false;
}

public void ChangeEdgeSide()
{
  m_currentBuilding.ChangeEdgeSide();
}

public void DoorOpendChanged()
{

}

public void LockChanged()
{

}

}
