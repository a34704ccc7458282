/*
 * Drives the game's menus through the host by clicking named UI paths and typing console commands,
 * then checks on-screen texts, game state and the error log. Each test starts from a main-menu or
 * new-game state prepared by GameStart. New-game choices are checked twice: in PlayerPrefs.json on
 * disk and in how the started game behaves. The pause tests depend on the wave, because Restart is
 * offered only on the first wave.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// The main menu, the new-game settings, start, restart and game over, pause and the in-game menu stack.
public class MenuTests
{
    [Fact]
    public void MainMenuShowsWelcomeOnceAboutLoadSettingsAndExitQuits()
    {
        // The welcome flag is static, so it outlives each test; clearing it makes the welcome
        // screen appear again even after an earlier test showed it.
        GameStart.Field(typeof(MainMenuGUI), "m_welcomeShown").SetValue(null, false);
        GameStart.MainMenu();
        Assert.True(GameStart.OnScreen("Welcome/Title: Welcome!"));
        GameHost.Click("Welcome/Continue");
        Assert.False(GameStart.OnScreen("Welcome/Title: Welcome!"));

        GameHost.Click("Menu/Buttons/Load game");
        Assert.True(GameStart.OnScreen("Load/Close/Label: Close"));
        GameHost.Click("Load/Close");
        GameHost.Click("Menu/Buttons/Settings");
        Assert.True(GameStart.OnScreen("Settings/General/Label: General"));
        GameHost.Click("Settings/Back");
        Assert.False(GameStart.OnScreen("Settings/General/Label: General"));

        GameHost.Click("Menu/Buttons/About");
        Assert.True(GameStart.OnScreen("About/Text: A city builder with night siege defence."));
        // While About is open the New game button is hidden, and Back brings it back, so About
        // replaces the menu instead of lying over it.
        Assert.False(GameStart.OnScreen("New game/Label: New game"));
        GameHost.Click("About/Back");
        Assert.True(GameStart.OnScreen("New game/Label: New game"));

        GameHost.Click("Menu/Buttons/Exit");
        Assert.True(Engine.quitRequested);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void NewGameChoicesAreSavedAndRuleTheGame()
    {
        // MainMenu returns the data folder, which is where PlayerPrefs.json is read back below.
        string data = GameStart.MainMenu();
        GameHost.Click("New game");
        Assert.True(GameStart.OnScreen("Game duration/Value: 10 days"));
        Assert.True(GameStart.OnScreen("Map type/Value: Flatland"));
        Assert.True(GameStart.OnScreen("Combat difficulty/Value: Recruit"));
        Assert.True(GameStart.OnScreen("New game settings/Resources/Value: Standard"));
        Assert.True(GameStart.OnScreen("Neutrals/Value: Standard"));

        GameHost.Execute("set Game duration 1");
        GameHost.Execute("set Combat difficulty 5");
        GameHost.Execute("set New game settings/Resources 2");
        GameHost.Execute("set Iron will true");
        GameHost.Execute("set New game settings/Tutorial false");
        // Each set is written to PlayerPrefs.json straight away, before Start, and toggles are
        // stored as 1 or 0: Iron will true gives 1, tutorial false gives 0.
        string prefs = File.ReadAllText(Path.Combine(data, "PlayerPrefs.json"));
        foreach (string saved in new[] { "\"GameDurationSetting\": 1", "\"CombatDifficulty\": 5", "\"ResourcesAmount\": 2", "\"IronWill\": 1", "\"TUTORIAL_ENABLED\": 0" })
        {
            Assert.Contains(saved, prefs);
        }

        GameHost.Click("Start");
        GameHost.Execute("frames 30");
        // Duration choice 1 shows as a 15-day game, and combat difficulty 5 gives the enemy
        // manager a danger multiplier of 1.5.
        Assert.True(GameStart.OnScreen("Stats/Day: Day 1/15"));
        Assert.Equal(1.5f, (float)GameStart.Get(EnemyManager.instance, "m_dangerMul"));
        Assert.False(GameStart.OnScreen("Skip tutorial/Label: Skip tutorial"));
        Assert.Empty(Engine.LoggedErrors);
    }

    // A later session's menu shows the choices kept in PlayerPrefs, the tutorial toggle too.
    [Fact]
    public void SavedChoicesComeBackInTheNextSessionsMenu()
    {
        // Fresh gives a new data folder without starting the game, so these prefs are in place
        // before the first read.
        string data = GameStart.Fresh();
        PlayerPrefs.SetInt("GameDurationSetting", (int)GameDurationSetting.GD_UNLIMITED_DAYS);
        PlayerPrefs.SetInt("CombatDifficulty", (int)CombatDifficulty.DIVINITY);
        PlayerPrefs.SetInt("TUTORIAL_ENABLED", 0);
        // The static settings object is replaced so the menu must take its values from
        // PlayerPrefs, not from an object an earlier test left behind.
        NewGameSettings.s_currentGameSettings = new NewGameSettings();
        GameHost.Start(data, 1, null);
        GameHost.Execute("frames 5");

        GameHost.Click("New game");
        Assert.True(GameStart.OnScreen("Game duration/Value: Unlimited"));
        Assert.True(GameStart.OnScreen("Combat difficulty/Value: Divinity"));
        Assert.False(GameHost.Find("New game settings/Tutorial").GetComponent<Toggle>().isOn);
        Assert.Equal(GameDurationSetting.GD_UNLIMITED_DAYS, NewGameSettings.s_currentGameSettings.duration);
    }

    [Fact]
    public void RestartOnTheFirstWaveStartsAFreshRunningGame()
    {
        // NewGame leaves the game on its first wave, where the pause menu offers Restart.
        GameStart.NewGame();
        Map before = Map.instance;
        GameHost.Execute("key press Escape");
        GameHost.Click("Pause/Restart");
        GameHost.Execute("frames 30");

        Assert.NotSame(before, Map.instance);
        Assert.True(Map.instance.cells.Count > 100);
        Assert.False(Game.IN_MAIN_MENU);
        // The pause set the time scale to 0; after the restart it must be 1 again and the pause
        // menu gone.
        Assert.Equal(1f, Time.timeScale);
        Assert.False(GameStart.OnScreen("Pause/Return/Label: Return"));
        Assert.True(GameStart.OnScreen("Stats/Day: Day 1/10"));
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void CastleDeathShowsDefeatThenTheAdviserReturnsToTheMainMenu()
    {
        GameStart.NewGame();
        // Set to true first, so the later check shows that the defeat path resets it.
        TutorialAssignWorkers.COMPLETED = true;
        BaseBuilding castle = GameStart.PlaceCastle();

        // Damage equal to the castle's max health destroys it in one hit.
        castle.TakeDamage(new DamageData(castle.maxHealth));
        GameHost.Execute("frames 2");
        Assert.True(GameStart.OnScreen("Game over/Defeat: Defeat"));
        Assert.False(GameStart.OnScreen("Game over/Win: Victory!"));
        // Defeat uses adviser line tut_25 and victory tut_24, and the stats bar is hidden behind
        // the end screen.
        Assert.True(GameStart.AdviserSays("tut_25"));
        Assert.False(GameStart.OnScreen("Stats/Day: Day 1/10"));

        GameHost.Click("Tutorial/Dialogue/Next");
        GameHost.Execute("frames 5");
        Assert.True(Game.IN_MAIN_MENU);
        Assert.True(GameStart.OnScreen("New game/Label: New game"));
        Assert.False(GameStart.OnScreen("Game over/Defeat: Defeat"));
        // Nothing of the lost game's lock or tutorial progress carries into the next game.
        Assert.False(SelectionManager.disabledInput);
        Assert.False(TutorialAssignWorkers.COMPLETED);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void DawnAfterTheLastWaveShowsVictory()
    {
        GameStart.NewGame();
        // With the wave counter at maxWave, the coming night is the last one.
        GameStart.Set(EnemyManager.instance, "m_wave", EnemyManager.instance.maxWave);
        // The first phase change only starts that night, so there is no victory yet; the second
        // brings the dawn that ends the game.
        Game.instance.DBGNextPhase();
        GameHost.Execute("frames 1");
        Assert.False(GameStart.OnScreen("Game over/Win: Victory!"));
        Game.instance.DBGNextPhase();
        GameHost.Execute("frames 1");

        Assert.True(GameStart.OnScreen("Game over/Win: Victory!"));
        Assert.False(GameStart.OnScreen("Game over/Defeat: Defeat"));
        Assert.True(GameStart.AdviserSays("tut_24"));
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void EscapePausesStacksMenusCancelsAGhostAndLeavesWithoutSaving()
    {
        GameStart.NewGame();
        // Wave 2 is past the first wave, so the pause menu shows Return but not Restart.
        GameStart.Set(EnemyManager.instance, "m_wave", 2);
        GameHost.Execute("key press Escape");
        Assert.True(GameStart.OnScreen("Pause/Return/Label: Return"));
        Assert.False(GameStart.OnScreen("Pause/Restart/Label: Restart"));
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Game.instance.paused);

        GameHost.Click("Pause/Load game");
        Assert.True(GameStart.OnScreen("Load/Close/Label: Close"));
        Assert.False(GameStart.OnScreen("Pause/Return/Label: Return"));
        // Escape in the load list closes only that list and goes back to the pause menu, and time
        // stays stopped.
        GameHost.Execute("key press Escape");
        Assert.False(GameStart.OnScreen("Load/Close/Label: Close"));
        Assert.True(GameStart.OnScreen("Pause/Return/Label: Return"));
        Assert.Equal(0f, Time.timeScale);
        GameHost.Click("Pause/Return");
        Assert.False(GameStart.OnScreen("Pause/Return/Label: Return"));
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Game.instance.paused);

        GameHost.Click("Castle");
        Assert.NotNull(Map.instance.notPlacedBuilding);
        // While a ghost building is out, Escape cancels it and does not open the pause menu.
        GameHost.Execute("key press Escape");
        Assert.Null(Map.instance.notPlacedBuilding);
        Assert.False(GameStart.OnScreen("Pause/Return/Label: Return"));
        Assert.Equal(1f, Time.timeScale);

        GameHost.Execute("key press Escape");
        GameHost.Click("Pause/Main menu");
        // Going to the main menu and exiting both ask first, each with its own localized text.
        Assert.True(GameStart.OnScreen("No save message/Text: " + Localization.GetText("exit_to_menu")));
        GameHost.Click("No save message/No");
        Assert.False(GameStart.OnScreen("No save message/No/Label: No"));
        GameHost.Click("Pause/Exit");
        Assert.True(GameStart.OnScreen("No save message/Text: " + Localization.GetText("exit_game")));
        GameHost.Click("No save message/Yes");
        Assert.True(Engine.quitRequested);
        Assert.Empty(Engine.LoggedErrors);
    }
}
