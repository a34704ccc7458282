using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// Jobs A2-A5: main menu, new-game settings, start/restart/game over, pause and the in-game menu stack.
public class MenuTests
{
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    static object Field(object target, Type type, string name) { return type.GetField(name, All).GetValue(target); }
    static void Field(object target, Type type, string name, object value) { type.GetField(name, All).SetValue(target, value); }

    static bool OnScreen(string text) { return GameHost.ScreenTexts().Any(t => t.EndsWith(text)); }

    static bool AdviserSays(string textId)
    {
        return OnScreen("Tutorial/Dialogue/Message: " + Localization.GetText(textId));
    }

    [Fact]
    public void MainMenuShowsWelcomeOnceAboutLoadSettingsAndExitQuits()
    {
        Field(null, typeof(MainMenuGUI), "m_welcomeShown", false);
        GameStart.MainMenu();
        Assert.True(OnScreen("Welcome/Title: Welcome!"));
        GameHost.Click("Welcome/Continue");
        Assert.False(OnScreen("Welcome/Title: Welcome!"));

        GameHost.Click("Menu/Buttons/Load game");
        Assert.True(OnScreen("Load/Close/Label: Close"));
        GameHost.Click("Load/Close");
        GameHost.Click("Menu/Buttons/Settings");
        Assert.True(OnScreen("Settings/General/Label: General"));
        GameHost.Click("Settings/Back");
        Assert.False(OnScreen("Settings/General/Label: General"));

        GameHost.Click("Menu/Buttons/About");
        Assert.True(OnScreen("About/Text: A city builder with night siege defence."));
        Assert.False(OnScreen("New game/Label: New game"));
        GameHost.Click("About/Back");
        Assert.True(OnScreen("New game/Label: New game"));

        GameHost.Click("Menu/Buttons/Exit");
        Assert.True(Engine.quitRequested);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void NewGameChoicesAreSavedAndRuleTheGame()
    {
        string data = GameStart.MainMenu();
        GameHost.Click("New game");
        Assert.True(OnScreen("Game duration/Value: 10 days"));
        Assert.True(OnScreen("Map type/Value: Flatland"));
        Assert.True(OnScreen("Combat difficulty/Value: Recruit"));
        Assert.True(OnScreen("New game settings/Resources/Value: Standard"));
        Assert.True(OnScreen("Neutrals/Value: Standard"));

        GameHost.Execute("set Game duration 1");
        GameHost.Execute("set Combat difficulty 5");
        GameHost.Execute("set New game settings/Resources 2");
        GameHost.Execute("set Iron will true");
        GameHost.Execute("set New game settings/Tutorial false");
        string prefs = File.ReadAllText(Path.Combine(data, "PlayerPrefs.json"));
        foreach (string saved in new[] { "\"GameDurationSetting\": 1", "\"CombatDifficulty\": 5", "\"ResourcesAmount\": 2", "\"IronWill\": 1", "\"TUTORIAL_ENABLED\": 0" })
        {
            Assert.Contains(saved, prefs);
        }

        GameHost.Click("Start");
        GameHost.Execute("frames 30");
        Assert.True(OnScreen("Stats/Day: Day 1/15"));
        Assert.Equal(1.5f, (float)Field(EnemyManager.instance, typeof(EnemyManager), "m_dangerMul"));
        Assert.False(OnScreen("Skip tutorial/Label: Skip tutorial"));
        Assert.Empty(Engine.LoggedErrors);
    }

    // A later session's menu shows the choices kept in PlayerPrefs, the tutorial toggle too.
    [Fact]
    public void SavedChoicesComeBackInTheNextSessionsMenu()
    {
        string data = TestWorld.Fresh();
        PlayerPrefs.SetInt("GameDurationSetting", (int)GameDurationSetting.GD_UNLIMITED_DAYS);
        PlayerPrefs.SetInt("CombatDifficulty", (int)CombatDifficulty.DIVINITY);
        PlayerPrefs.SetInt("TUTORIAL_ENABLED", 0);
        NewGameSettings.s_currentGameSettings = new NewGameSettings();
        GameHost.Start(data, 1, null);
        GameHost.Execute("frames 5");

        GameHost.Click("New game");
        Assert.True(OnScreen("Game duration/Value: Unlimited"));
        Assert.True(OnScreen("Combat difficulty/Value: Divinity"));
        Assert.False(GameHost.Find("New game settings/Tutorial").GetComponent<Toggle>().isOn);
        Assert.Equal(GameDurationSetting.GD_UNLIMITED_DAYS, NewGameSettings.s_currentGameSettings.duration);
    }

    [Fact]
    public void RestartOnTheFirstWaveStartsAFreshRunningGame()
    {
        GameStart.NewGame();
        Map before = Map.instance;
        GameHost.Execute("key press Escape");
        GameHost.Click("Pause/Restart");
        GameHost.Execute("frames 30");

        Assert.NotSame(before, Map.instance);
        Assert.True(Map.instance.cells.Count > 100);
        Assert.False(Game.IN_MAIN_MENU);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(OnScreen("Pause/Return/Label: Return"));
        Assert.True(OnScreen("Stats/Day: Day 1/10"));
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void CastleDeathShowsDefeatThenTheAdviserReturnsToTheMainMenu()
    {
        GameStart.NewGame();
        TutorialAssignWorkers.COMPLETED = true;
        Vector3 c = ((MapCell)Field(Map.instance, typeof(Map), "m_centerCell")).massCenter;
        GameHost.Click("Castle");
        GameHost.Execute(string.Format(CultureInfo.InvariantCulture, "mouseworld {0} {1} {2}", c.x, c.y, c.z));
        GameHost.Execute("frames 1");
        GameHost.Execute("button press 0");
        GameHost.Execute("frames 1");
        Castle castle = (Castle)Map.instance.GetBuildingsByType(BuildingType.CASTLE)[0];

        castle.TakeDamage(new DamageData(castle.maxHealth));
        GameHost.Execute("frames 2");
        Assert.True(OnScreen("Game over/Defeat: Defeat"));
        Assert.False(OnScreen("Game over/Win: Victory!"));
        Assert.True(AdviserSays("tut_25"));
        Assert.False(OnScreen("Stats/Day: Day 1/10"));

        GameHost.Click("Tutorial/Dialogue/Next");
        GameHost.Execute("frames 5");
        Assert.True(Game.IN_MAIN_MENU);
        Assert.True(OnScreen("New game/Label: New game"));
        Assert.False(OnScreen("Game over/Defeat: Defeat"));
        // Nothing of the lost game's lock or tutorial progress carries into the next game.
        Assert.False(SelectionManager.disabledInput);
        Assert.False(TutorialAssignWorkers.COMPLETED);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void DawnAfterTheLastWaveShowsVictory()
    {
        GameStart.NewGame();
        Field(EnemyManager.instance, typeof(EnemyManager), "m_wave", EnemyManager.instance.maxWave);
        Game.instance.DBGNextPhase();
        GameHost.Execute("frames 1");
        Assert.False(OnScreen("Game over/Win: Victory!"));
        Game.instance.DBGNextPhase();
        GameHost.Execute("frames 1");

        Assert.True(OnScreen("Game over/Win: Victory!"));
        Assert.False(OnScreen("Game over/Defeat: Defeat"));
        Assert.True(AdviserSays("tut_24"));
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void EscapePausesStacksMenusCancelsAGhostAndLeavesWithoutSaving()
    {
        GameStart.NewGame();
        Field(EnemyManager.instance, typeof(EnemyManager), "m_wave", 2);
        GameHost.Execute("key press Escape");
        Assert.True(OnScreen("Pause/Return/Label: Return"));
        Assert.False(OnScreen("Pause/Restart/Label: Restart"));
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Game.instance.paused);

        GameHost.Click("Pause/Load game");
        Assert.True(OnScreen("Load/Close/Label: Close"));
        Assert.False(OnScreen("Pause/Return/Label: Return"));
        GameHost.Execute("key press Escape");
        Assert.False(OnScreen("Load/Close/Label: Close"));
        Assert.True(OnScreen("Pause/Return/Label: Return"));
        Assert.Equal(0f, Time.timeScale);
        GameHost.Click("Pause/Return");
        Assert.False(OnScreen("Pause/Return/Label: Return"));
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Game.instance.paused);

        GameHost.Click("Castle");
        Assert.NotNull(Map.instance.notPlacedBuilding);
        GameHost.Execute("key press Escape");
        Assert.Null(Map.instance.notPlacedBuilding);
        Assert.False(OnScreen("Pause/Return/Label: Return"));
        Assert.Equal(1f, Time.timeScale);

        GameHost.Execute("key press Escape");
        GameHost.Click("Pause/Main menu");
        Assert.True(OnScreen("No save message/Text: " + Localization.GetText("exit_to_menu")));
        GameHost.Click("No save message/No");
        Assert.False(OnScreen("No save message/No/Label: No"));
        GameHost.Click("Pause/Exit");
        Assert.True(OnScreen("No save message/Text: " + Localization.GetText("exit_game")));
        GameHost.Click("No save message/Yes");
        Assert.True(Engine.quitRequested);
        Assert.Empty(Engine.LoggedErrors);
    }
}
