/*
 * Keeps the chosen new-game options in a static current instance and saves or loads them as JSON
 * beside a named save. Saving first stamps the current enemy wave into day, so EnemyManager must
 * exist at that point.
 */
using System.IO;
using UnityEngine;
using System;

[Serializable]
public class NewGameSettings
{
    public static NewGameSettings s_currentGameSettings = new NewGameSettings();
    public CombatDifficulty combatDifficulty = CombatDifficulty.RECRUIT;
    public GameDurationSetting duration;
    public MapType mapType;
    public NeutralsAmmount  neutralsSettings;
    public ResourcesAmmount resourcesAmount = ResourcesAmmount.STANDARD;
    public bool ironWill;
    public int day;

    /// <summary>
    /// Despite the .bytes suffix, the file holds JsonUtility text.
    /// </summary>
    private const string NEW_GAME_SETTINGS_SAVE_NAME_BINARY = "_settings.bytes";
    public static void SaveSettings(string saveName)
    {
        s_currentGameSettings.day = EnemyManager.instance.wave;
        File.WriteAllText(HandyFunctions.SavePath(saveName, NEW_GAME_SETTINGS_SAVE_NAME_BINARY), JsonUtility.ToJson(s_currentGameSettings));
    }

    public static NewGameSettings LoadSettings(string saveName)
    {
        NewGameSettings gameSettings = new NewGameSettings();
        string dataPath = HandyFunctions.SavePath(saveName, NEW_GAME_SETTINGS_SAVE_NAME_BINARY);
        // A missing file yields fresh default settings rather than an error; an existing file
        // replaces that object entirely.
        if (File.Exists(dataPath))
        {
            gameSettings = JsonUtility.FromJson<NewGameSettings>(File.ReadAllText(dataPath));
        }
        return gameSettings;
    }
}
