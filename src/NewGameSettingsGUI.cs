/*
 * New-game options panel that mirrors NewGameSettings.s_currentGameSettings and persists every
 * choice in PlayerPrefs. Start loads the stored values, or the defaults, into the shared settings
 * and then into the controls. Each Update method copies one control's value to both the shared
 * settings and PlayerPrefs. Hide returns to the main menu buttons.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class NewGameSettingsGUI : MonoBehaviour
{
    [SerializeField]
    private MainMenuGUI m_mainMenuGUI;
    [SerializeField]
    private TMP_Dropdown m_gameDuration;
    [SerializeField]
    private TMP_Dropdown m_mapType;
    [SerializeField]
    private TMP_Dropdown m_combatDifficulty;
    [SerializeField]
    private TMP_Dropdown m_resourcesAmmount;
    [SerializeField]
    private TMP_Dropdown m_neutralsSetting;
    [SerializeField]
    private Toggle m_ironWill;
    [SerializeField]
    private Toggle m_tutorial;

    /// <summary>
    /// PlayerPrefs keys; each one stores an enum as its int value.
    /// </summary>
    private const string GAME_DURATION_SETTING = "GameDurationSetting";
    private const string MAP_TYPE_SETTING = "MapType";
    private const string COMBAT_DIFFICULTY_SETTING = "CombatDifficulty";
    private const string RESOURCES_AMOUNT_SETTING = "ResourcesAmount";
    private const string NEUTRALS_SETTING = "NeutralsSetting";
    private const string IRON_WILL_SETTING = "IronWill";

    // Start is called before the first frame update
    void Start()
    {
        // Stored ints are cast straight back to the enums, so the dropdown option order has to
        // match the enum order. For example, a stored 2 selects the third option and the member
        // with value 2.
        NewGameSettings.s_currentGameSettings.duration = (GameDurationSetting)PlayerPrefs.GetInt(GAME_DURATION_SETTING, (int)GameDurationSetting.GD_10_DAYS);
        NewGameSettings.s_currentGameSettings.mapType = (MapType)PlayerPrefs.GetInt(MAP_TYPE_SETTING, (int)MapType.FLATLAND);
        NewGameSettings.s_currentGameSettings.combatDifficulty = (CombatDifficulty)PlayerPrefs.GetInt(COMBAT_DIFFICULTY_SETTING, (int)CombatDifficulty.RECRUIT);
        NewGameSettings.s_currentGameSettings.resourcesAmount = (ResourcesAmmount)PlayerPrefs.GetInt(RESOURCES_AMOUNT_SETTING, (int)ResourcesAmmount.STANDARD);
        NewGameSettings.s_currentGameSettings.neutralsSettings = (NeutralsAmmount)PlayerPrefs.GetInt(NEUTRALS_SETTING, (int)NeutralsAmmount.STANDARD);
        // Stored as 1 for on and 0 for off, so any other stored value reads as off.
        NewGameSettings.s_currentGameSettings.ironWill = PlayerPrefs.GetInt(IRON_WILL_SETTING, 0) == 1;

        // Controls are filled after the shared settings so they show the loaded values. Assigning
        // value or isOn raises the control's change event when the value differs.
        m_gameDuration.value = (int)NewGameSettings.s_currentGameSettings.duration;
        m_mapType.value = (int)NewGameSettings.s_currentGameSettings.mapType;
        m_combatDifficulty.value = (int)NewGameSettings.s_currentGameSettings.combatDifficulty;
        m_resourcesAmmount.value = (int)NewGameSettings.s_currentGameSettings.resourcesAmount;
        m_neutralsSetting.value = (int)NewGameSettings.s_currentGameSettings.neutralsSettings;
        m_ironWill.isOn = NewGameSettings.s_currentGameSettings.ironWill;
        // The tutorial flag defaults to on. Start reads it only into the toggle, not into
        // Game.TUTORIAL_ENABLED.
        m_tutorial.isOn = PlayerPrefs.GetInt("TUTORIAL_ENABLED", 1) == 1;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void UpdateGameDuration()
    {
        NewGameSettings.s_currentGameSettings.duration = (GameDurationSetting)m_gameDuration.value;
        PlayerPrefs.SetInt(GAME_DURATION_SETTING, m_gameDuration.value);
    }

    public void UpdateMapType()
    {
        NewGameSettings.s_currentGameSettings.mapType = (MapType)m_mapType.value;
        PlayerPrefs.SetInt(MAP_TYPE_SETTING, m_mapType.value);
    }

    public void UpdateCombatDifficulty()
    {
        NewGameSettings.s_currentGameSettings.combatDifficulty = (CombatDifficulty)m_combatDifficulty.value;
        PlayerPrefs.SetInt(COMBAT_DIFFICULTY_SETTING, m_combatDifficulty.value);
    }

    public void UpdateResourcesAmmount()
    {
        NewGameSettings.s_currentGameSettings.resourcesAmount = (ResourcesAmmount)m_resourcesAmmount.value;
        PlayerPrefs.SetInt(RESOURCES_AMOUNT_SETTING, m_resourcesAmmount.value);
    }

    public void UpdateNeutralsAmmount()
    {
        NewGameSettings.s_currentGameSettings.neutralsSettings = (NeutralsAmmount)m_neutralsSetting.value;
        PlayerPrefs.SetInt(NEUTRALS_SETTING, m_neutralsSetting.value);
    }

    public void UpdateIronWill()
    {
        NewGameSettings.s_currentGameSettings.ironWill = m_ironWill.isOn;
        PlayerPrefs.SetInt(IRON_WILL_SETTING, NewGameSettings.s_currentGameSettings.ironWill ? 1 : 0);
    }

    public void UpdateTutorial()
    {
        // Unlike the other options, the tutorial flag lives in a static on Game instead of in the
        // shared settings.
        Game.TUTORIAL_ENABLED = m_tutorial.isOn;
        PlayerPrefs.SetInt("TUTORIAL_ENABLED", m_tutorial.isOn ? 1 : 0);
    }

    public void Hide()
    {
        // Hiding brings back the menu buttons that ShowGameSettings turned off.
        gameObject.SetActive(false);
        m_mainMenuGUI.ShowMainMenuButtons(true);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }
}
