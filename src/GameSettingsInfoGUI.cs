/*
 * Displays a summary of new-game settings. Show writes a caption and the day number, then converts
 * each settings enum to a display label through a private switch helper. The labels are literal
 * English strings, not Localization lookups, and any enum value a helper does not list shows as an
 * empty string.
 */
using UnityEngine;
using TMPro;

public class GameSettingsInfoGUI : MonoBehaviour
{
    [SerializeField]
    private TMP_Text m_caption;

    [SerializeField]
    private TMP_Text m_day;

    [SerializeField]
    private TMP_Text m_gameDuration;

    [SerializeField]
    private TMP_Text m_mapType;

    [SerializeField]
    private TMP_Text m_combatDifficulty;

    [SerializeField]
    private TMP_Text m_resourcesAmmount;


    [SerializeField]
    private TMP_Text m_neutrals;


    public void Show(string caption, NewGameSettings newGameSettings)
    {
        m_caption.text = caption;
        // The day is shown as its plain number, while the other fields go through the label
        // helpers below.
        m_day.text = newGameSettings.day.ToString();
        m_gameDuration.text = GameDuration(newGameSettings.duration); 
        m_mapType.text = GetMapType(newGameSettings.mapType);
        m_combatDifficulty.text = GetCombatDifficulty(newGameSettings.combatDifficulty);
        m_resourcesAmmount.text = GetResourcesAmmount(newGameSettings.resourcesAmount);
        m_neutrals.text = GetNeutralsAmmount(newGameSettings.neutralsSettings);
    }


    /// <summary>
    /// Maps each duration option to a day count, or to "unlimited" for the open-ended option.
    /// </summary>
    private string GameDuration(GameDurationSetting gds)
    {
        switch (gds)
        {
            case GameDurationSetting.GD_10_DAYS: return "10 days";
            case GameDurationSetting.GD_15_DAYS: return "15 days";
            case GameDurationSetting.GD_20_DAYS: return "20 days";
            case GameDurationSetting.GD_25_DAYS: return "25 days";
            case GameDurationSetting.GD_30_DAYS: return "30 days";
            case GameDurationSetting.GD_UNLIMITED_DAYS: return "unlimited";
        }
        return "";
    }

    /// <summary>
    /// One label per map layout; the switch has no default, so unlisted values fall through to the
    /// empty string.
    /// </summary>
    private string GetMapType(MapType mapType)
    {
        switch (mapType)
        {
            case MapType.CASTLE_ON_A_SMALL_HILL: return "Castle on a small hill";
            case MapType.CASTLE_ON_A_BIG_HILL: return "Castle on a big hill";
            case MapType.FLATLAND: return "Flatland";
            case MapType.SMALL_HILLS: return "Small hills";
            case MapType.BIG_HILLS: return "Big hills";
            case MapType.FRACTAL : return "Fractal";
        }
        return "";
    }

    /// <summary>
    /// Labels put a rank from 1 to 8 ahead of the name so the difficulty order is readable, e.g.
    /// KNIGHT shows "4 - knight".
    /// </summary>
    private string GetCombatDifficulty(CombatDifficulty combatDifficulty)
    {
        switch (combatDifficulty)
        {
            case CombatDifficulty.HAPPY_SHEEP: return "1 - happy sheep";
            case CombatDifficulty.VILLAGER: return "2 - villager";
            case CombatDifficulty.RECRUIT: return "3 - recruit";
            case CombatDifficulty.KNIGHT: return "4 - knight";
            case CombatDifficulty.VETERAN: return "5 - veteran";
            case CombatDifficulty.HERO: return "6 - hero";
            case CombatDifficulty.KING: return "7 - king";
            case CombatDifficulty.DIVINITY: return "8 - divinity";
        }
        return "";
    }

    /// <summary>
    /// Three resource levels, each shown in lower case.
    /// </summary>
    private string GetResourcesAmmount(ResourcesAmmount resourcesAmmount)
    {
        switch (resourcesAmmount)
        {
            case ResourcesAmmount.SPARSE: return "sparse";
            case ResourcesAmmount.STANDARD: return "standard";
            case ResourcesAmmount.ABUNDANT: return "abundant";
        }
        return "";
    }

    /// <summary>
    /// ALOT is displayed as the two words "a lot".
    /// </summary>
    private string GetNeutralsAmmount(NeutralsAmmount neutralsAmmount)
    {
        switch (neutralsAmmount)
        {
            case NeutralsAmmount.NONE: return "none";
            case NeutralsAmmount.STANDARD: return "standard";
            case NeutralsAmmount.ALOT: return "a lot";
        }
        return "";
    }
}
