/*
 * Central in-game UI hub reached through a static instance that is set on enable. It toggles
 * panels, keeps at most one tracked info panel current, and holds a stack of open in-game menus.
 * Opening the first menu sets Time.timeScale to 0. Closing the last one restores it to 1 and
 * clears Game.instance.paused, so menus have to pass through OpenIngameMenu and HideIngameMenu to
 * keep the pause state consistent. Update reads the GUI toggle key and Escape every frame.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainGUI : MonoBehaviour
{
    /// <summary>
    /// Set to the last MainGUI that was enabled, so when two are enabled the later one wins.
    /// </summary>
    private static MainGUI m_instance;
    [SerializeField]
    private GameObject m_ingameGUI;
    [SerializeField]
    private GameObject m_mainMenuGUI;
    [SerializeField]
    private GameOverGUI m_gameOverGUI;
    [SerializeField]
    [Space(10)]
    private StatsGUI m_statsGUI;
    [SerializeField]
    private GameObject m_settingsGUI;
    [SerializeField]
    private GameObject m_cameraSettingsGUI;
    [SerializeField]
    private GameObject m_debugGameSettingsGUI;
    [SerializeField]
    private GameObject m_pauseGUI;
    [SerializeField]
    private GameObject m_saveIndicatorGUI;
    [SerializeField]
    private DayNightGUI m_dayNightGUI;
    [SerializeField]
    private LoadingGUI loadingGUI;
    [SerializeField]
    private CreateEnemyGUI m_createEnemyGUI;
    [SerializeField]
    private TutorialGUI m_tutorialGUI;
    [SerializeField]
    private MapCellInfoGUI m_mapCellInfoGUI;
    [SerializeField]
    private BuildingInfoGUI m_buildingInfoGUI;
    [SerializeField]
    private UnitInfoGUI m_unitInfoGUI;
    [SerializeField]
    private MultiplyUnitsInfoGUI m_multiplyUnitsInfoGUI;

    /// <summary>
    /// Stack of open in-game menus. Only the last element is shown, and the ones below it stay
    /// hidden until it closes.
    /// </summary>
    private List<IngameMenuGUI> m_opendIngameMenu = new List<IngameMenuGUI>();

    [SerializeField]
    TMP_Text m_versionInfo;
    [SerializeField]
    private AudioSource m_audioSource;

    private Canvas m_canvas;
    /// <summary>
    /// Each Show* method hides this panel before it replaces it.
    /// </summary>
    private InfoGUI m_currentGUI;
    private int m_lastWidth;

    void OnEnable()
    {
        m_instance = this;
        m_tutorialGUI.Init();
    }

    private void Start()
    {
        m_versionInfo.text = "0.1.28";
        m_canvas = GetComponent<Canvas>();
        loadingGUI.Init();
        ShowSaveIndicator(false);
        m_settingsGUI.GetComponent<SettingsGUI>().LoadSettings();

        loadingGUI.Show(true);
    }

    void Update()
    {
        // All key handling stops while the game disables input and GUI.
        if (Game.instance.disableInputAndGUI)
            return;

        // KeyCode.None means the action is unbound, and it is checked first so an unbound action
        // never fires.
        if (KeyBindings.GetKeyCode(InputAction.SHOW_HIDE_INGAME_GUI) != KeyCode.None && Input.GetKeyDown(KeyBindings.GetKeyCode(InputAction.SHOW_HIDE_INGAME_GUI)))
        {
            // The toggle is ignored while a SaveGUI instance exists and is active. When the toggle
            // does happen, the early return skips the Escape check for this frame.
            if (!SaveGUI.instance || !SaveGUI.instance.gameObject.activeSelf)
            {
                m_ingameGUI.SetActive(!m_ingameGUI.activeSelf);
                return;
            }
        }
        //main menu button
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            // With no menu open, Escape pauses. Otherwise it closes only the top menu: with
            // settings opened over pause, the first press goes back to pause and the second
            // resumes.
            if(m_opendIngameMenu.Count == 0)
            {
                ShowPauseGUI();
            }            
            else
            {
                HideIngameMenu(m_opendIngameMenu[m_opendIngameMenu.Count - 1]);
            }
        }
    }

    public void UpdatePhase()
    {
    }

    public bool IsOverGUI()
    {
        return EventSystem.current.IsPointerOverGameObject();
    }

    public void DayGUI()
    {
        // Day shows the building bar with every category collapsed, and night hides it.
        m_dayNightGUI.Day();
        BuildingsGUI.instance.Show(true);
        BuildingsGUI.instance.HideAllCategories();
    }

    public void NightGUI()
    {
        m_dayNightGUI.PermaNight();
        BuildingsGUI.instance.Show(false);
    }

    public void ToMainMenu()
    {
        SceneManager.LoadScene("MainMenu");
    }

    public void ShowHideSettings()
    {
        m_settingsGUI.SetActive(!m_settingsGUI.activeSelf);
        // Visibility flips first, then the menu stack follows the new state. OpenIngameMenu then
        // calls Show on the panel that is already active.
        if(m_settingsGUI.activeSelf)
        {
            OpenIngameMenu(m_settingsGUI.GetComponent<IngameMenuGUI>());
        }            
        else
        {
            HideIngameMenu(m_settingsGUI.GetComponent<IngameMenuGUI>());
        }               
    }

    /// <summary>
    /// The camera and debug panels are plain toggles outside the menu stack, so they never change
    /// timeScale.
    /// </summary>
    public void ShowHideCameraSettings()
    {
        m_cameraSettingsGUI.SetActive(!m_cameraSettingsGUI.activeSelf);
    }

    public void ShowHideDebugGameSettings()
    {
        m_debugGameSettingsGUI.SetActive(!m_debugGameSettingsGUI.activeSelf);
    }

    public void ShowMapCellInfo(MapCell cell)
    {
        HideCurrentGUI();
        m_currentGUI = m_mapCellInfoGUI;
        m_mapCellInfoGUI.Show(cell);
    }

    public void ShowBuildingInfoGUI(BaseBuilding building)
    {
        HideCurrentGUI();
        m_currentGUI = m_buildingInfoGUI;
        m_buildingInfoGUI.Show(building);
    }

    public void ShowUnitInfoGUI(BaseAgent baseAgent)
    {
        // The panel only appears when exactly one object is selected. With zero or several
        // selected, the method returns before hiding the current panel.
        if(SelectionManager.instance.selectionObjectCount != 1)
        {
            return;
        }
        HideCurrentGUI();
        m_currentGUI = m_unitInfoGUI;
        m_unitInfoGUI?.Show(baseAgent, true);        
    }

    public void ShowMultiplyUnitsInfoGUI(Agent[] units)
    {
        HideCurrentGUI();
        m_currentGUI = m_multiplyUnitsInfoGUI;
        m_multiplyUnitsInfoGUI?.Show(units);
    }

    /// <summary>
    /// Hides the panel but keeps the reference, so currentInfoGUI still returns it afterwards.
    /// </summary>
    public void HideCurrentInfoGUI()
    {
        m_currentGUI?.Hide();
    }

    public void UpdateCurrentInfoGUI()
    {
        m_currentGUI?.UpdateInfo();
    }

    private void HideCurrentGUI()
    {
        m_currentGUI?.Hide();
    }

    public void PlayClickSFX()
    {
        AudioEventsManager.instance.click.Play(m_audioSource);
    }

    public void PlayClickNoSFX()
    {
        AudioEventsManager.instance.clickNo.Play(m_audioSource);
    }

    public void ShowIngameGUI(bool flag)
    {
        m_ingameGUI.SetActive(flag);
    }

    public void ShowMainMenuGUI(bool flag)
    {
        m_mainMenuGUI.SetActive(flag);
    }

    public void ShowPauseGUI()
    {
        // Pause opens only when no building, tower or gate ghost is being placed. Both ghosts are
        // destroyed either way, so during placement Escape just cancels the placement.
        if(!Map.instance.notPlacedBuilding && !Map.instance.newTowerOrGate)
        {
            var pause = m_pauseGUI.GetComponent<IngameMenuGUI>();
            OpenIngameMenu(pause);
        }

        Map.instance.DestroyNotPlacedBuilding();
        Map.instance.DestroyTowerOrGateGhost();
    }

    public void ShowGameOverGUI(bool win)
    {
        m_gameOverGUI.Show(win);
    }

    public void OpenIngameMenu(IngameMenuGUI menu)
    {
        // The previous top menu is hidden so that only the newest one is visible.
        if (m_opendIngameMenu.Count > 0)
        {
            m_opendIngameMenu[m_opendIngameMenu.Count - 1].Hide();
        }

        menu.Show();

        m_opendIngameMenu.Add(menu);

        // A count of 1 marks the first menu, so time stops once and nested menus leave it at 0.
        if (m_opendIngameMenu.Count == 1)
        {
            Time.timeScale = 0;
        }            
    }

    public void HideIngameMenu(IngameMenuGUI menu)
    {
        menu.Hide();

        // Remove drops the first matching entry. A menu that is not in the list is left out
        // silently, and the checks below still run.
        m_opendIngameMenu.Remove(menu);

        if (m_opendIngameMenu.Count > 0)
        {
            // The menu underneath becomes visible again.
            m_opendIngameMenu[m_opendIngameMenu.Count - 1].Show();
        }

        // Closing the last menu unpauses both the Game flag and Unity time.
        if (m_opendIngameMenu.Count == 0)
        {
            Game.instance.paused = false;
            Time.timeScale = 1;
        }
    }

    public void ShowSaveIndicator(bool flag)
    {
        m_saveIndicatorGUI.SetActive(flag);
    }

    public CreateEnemyGUI enemyGUI
    {
        get
        {
            return m_createEnemyGUI;
        }
    }
    public DayNightGUI dayNightGUI
    {
        get
        {
            return m_dayNightGUI;
        }
    }

    public bool ingameMenuShowing
    {
        get
        {
            return m_opendIngameMenu.Count > 0;
        }
    }

    public InfoGUI currentInfoGUI
    {
        get
        {
            return m_currentGUI;
        }
    }

    public bool isGameOver
    {
        // Game over is read from whether the game-over panel object is active.
        get { return m_gameOverGUI.gameObject.activeSelf; }
    }

    public static MainGUI instance
    {
        get
        {
            return m_instance;
        }
    }
}
