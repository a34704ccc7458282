/*
 * Drives the guidance and presentation features through GameHost clicks, keys and frame steps and
 * reads back the game's singletons, audio sources, Time.timeScale, QualitySettings and the saved
 * PlayerPrefs file. The helpers report whether a UI path exists, whether the castle's build button
 * is active, what was written to disk and how many health bars are showing. Settings that would
 * outlive a test, such as SHOW_DAMAGED_UNITS_HEALTH, are restored right after use. Each test
 * starts its own game and ends by requiring that no error was logged.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// The tutorial, quests, notifications, health bars and cursors, music and sounds, game speed, quality and the developer panel.
public class GuidanceTests
{
    static bool Shown(string path)
    {
        // A path that Find cannot resolve throws ArgumentException, which is counted as not shown.
        try { GameHost.Find(path); return true; }
        catch (ArgumentException) { return false; }
    }

    /// <summary>
    /// activeInHierarchy is false when the button or any parent is inactive.
    /// </summary>
    static bool CastleButtonShown() { return BuildingsGUI.instance.GetBuildingButton(BuildingType.CASTLE).activeInHierarchy; }

    /// <summary>
    /// Reads the prefs file in the data folder the test's game was started with, so the checks see
    /// what was written to disk.
    /// </summary>
    static string Prefs(string data) { return File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")); }

    /// <summary>
    /// Without the includeInactive flag, inactive bars are skipped; the Shift check below passes
    /// true to count every bar.
    /// </summary>
    static int BarsShown() { return HpBarsGUI.instance.GetComponentsInChildren<SingleHpBarGUI>().Count(b => b.isShowing); }

    [Fact]
    public void AdviserStepsToTheCastleWhosePlacementEndsTheStageAndSkipEndsTheTutorial()
    {
        string data = GameStart.NewGame(tutorial: true);
        Assert.True(GameStart.AdviserSays("tut_1"));
        Assert.True(GameStart.OnScreen("Tutorial/Dialogue/Caption: " + Localization.GetText("general_adviser_name")));
        // The castle button stays hidden until the adviser's first line is passed.
        Assert.False(CastleButtonShown());

        GameHost.Click("Tutorial/Dialogue/Next");
        Assert.True(GameStart.AdviserSays("tut_1_2"));
        // In step tut_1_2 there is no Next button, so only placing the castle moves the tutorial
        // on.
        Assert.False(Shown("Tutorial/Dialogue/Next"));
        Assert.True(CastleButtonShown());

        GameStart.PlaceCastle();
        Assert.Single(Map.instance.GetBuildingsByType(BuildingType.CASTLE));
        Assert.False(Shown("Tutorial/Dialogue"));
        Assert.False(CastleButtonShown());

        // Wood is drained to zero, so the 250 checked after skipping is exactly what skipping
        // sets.
        ResourceManager.instance.ChangeResource(ResourceType.WOOD, -ResourceManager.instance.wood);
        GameHost.Click("Tutorial/Skip tutorial");
        Assert.False(Game.TUTORIAL_ENABLED);
        Assert.False(Shown("Tutorial/Skip tutorial"));
        Assert.Equal(250f, ResourceManager.instance.wood);
        Assert.True(Game.instance.spendFood);
        // The disabled tutorial flag must be persisted as 0 in the prefs file.
        Assert.Contains("\"TUTORIAL_ENABLED\": 0", Prefs(data));
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void AQuestShowsInTheListThenCompletesPaysItsRewardAndVanishes()
    {
        GameStart.NewGame();
        // Wood starts at zero so the quest's caption reads 0/75.
        ResourceManager.instance.ChangeResource(ResourceType.WOOD, -ResourceManager.instance.wood);
        QuestManager.instance.AddQuest(new QuestWood());
        Assert.True(GameStart.OnScreen("Quests/Caption: Quests"));
        Assert.True(GameStart.OnScreen("Quests/List/Quest(Clone)/Caption: 0/75 " + Localization.GetText("quest_wood_collected")));

        ResourceManager.instance.ChangeResource(ResourceType.WOOD, 75f);
        GameHost.Execute("frames 55");
        // After adding 75, wood stands at 150, so the reward paid another 75.
        Assert.Equal(150f, ResourceManager.instance.wood);
        Assert.True(GameStart.AdviserSays("tut_5"));
        Assert.True(GameStart.OnScreen("Quests/Caption: Quests"));

        // After 155 more frames the finished quest and the list's header are gone, and wood is
        // unchanged, so the reward was paid once.
        GameHost.Execute("frames 155");
        Assert.False(Shown("Quests/List/Quest(Clone)"));
        Assert.False(GameStart.OnScreen("Quests/Caption: Quests"));
        Assert.Equal(150f, ResourceManager.instance.wood);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void AnAttackedWorkerRaisesANotificationThatShowsThenTimesOut()
    {
        GameStart.StartTown();
        WorkerAgent worker = Game.instance.agents.OfType<WorkerAgent>().First();
        // One point of damage is enough to raise the notification on the next frame.
        worker.TakeDamage(new DamageData(1f));
        GameHost.Execute("frames 1");
        Assert.True(Shown("Notifications/WORKER_ATTACKED(Clone)"));

        // After 210 frames the notification has timed out.
        GameHost.Execute("frames 210");
        Assert.False(Shown("Notifications/WORKER_ATTACKED(Clone)"));
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void ADamagedEnemyShowsItsBarShiftShowsAllAndTheCursorTurnsToAttackOverIt()
    {
        GameStart.StartTown();
        WorkerAgent worker = Game.instance.agents.OfType<WorkerAgent>().First();
        Agent orc = EnemyManager.instance.CreateAgent(AgentType.AXEMAN, worker.position + new Vector3(4f, 0f, 0f));
        // The cursor off the units, whose bars it would show.
        GameHost.Execute("mouse 0 0");
        GameHost.Execute("frames 1");
        // Baseline count of bars already showing, so only the change is checked.
        int shown = BarsShown();
        GameSettings.SHOW_DAMAGED_UNITS_HEALTH = true;
        try
        {
            orc.TakeDamage(new DamageData(1f));
        }
        finally
        {
            // Restored in finally, so later tests see the setting off even if TakeDamage throws.
            GameSettings.SHOW_DAMAGED_UNITS_HEALTH = false;
        }
        GameHost.Execute("frames 1");
        // Exactly one more bar, the damaged orc's.
        Assert.Equal(shown + 1, BarsShown());
        Assert.True(HpBarsGUI.instance.IsBarShowing(orc));

        GameHost.Execute("key down LeftShift");
        GameHost.Execute("frames 1");
        // With Shift held every bar, inactive ones included, must be showing.
        Assert.Equal(HpBarsGUI.instance.GetComponentsInChildren<SingleHpBarGUI>(true).Length, BarsShown());
        GameHost.Execute("key up LeftShift");
        GameHost.Execute("frames 1");
        Assert.Equal(shown + 1, BarsShown());

        // Spawns the castle's start-unit prefab, read by reflection, 4 units on the other side of
        // the worker from the orc.
        Agent knight = UnityEngine.Object.Instantiate((GameObject)GameStart.Get(Map.instance.GetBuildingsByType(BuildingType.CASTLE)[0], "m_startUnit"), worker.position - new Vector3(4f, 0f, 0f), Quaternion.identity).GetComponent<Agent>();
        GameHost.Execute("frames 1");
        GameStart.MouseWorld(knight.position + new Vector3(0f, 1f, 0f));
        GameHost.Execute("frames 1");
        GameHost.Execute("button press 0");
        Assert.Same(knight, SelectionManager.instance.agents.Single());
        GameStart.MouseWorld(orc.position + new Vector3(0f, 1f, 0f));
        GameHost.Execute("frames 2");
        // With a soldier selected, hovering over the enemy must show the attack cursor.
        Assert.Equal(CursorManager.CursorType.ATTACK, CursorManager.instance.currentCursor);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void DayMusicPlaysAndCrossfadesToNightMusicAtDuskAndAClickPlaysItsSound()
    {
        GameStart.NewGame();
        AudioSource day = (AudioSource)GameStart.Get(MusicManager.instance, "m_dayAudioSource");
        AudioSource night = (AudioSource)GameStart.Get(MusicManager.instance, "m_nightAudioSource");
        Assert.True(day.isPlaying);
        Assert.Equal("Day music", day.clip.name);
        Assert.False(night.isPlaying);

        // Switches straight to the next phase, night.
        Game.instance.DBGNextPhase();
        GameHost.Execute("frames 10");
        Assert.True(night.isPlaying);
        Assert.Equal("Night music", night.clip.name);
        // Ten frames in, the crossfade is midway: night is neither silent nor full, and the two
        // volumes sum to 1 to three decimals.
        Assert.InRange(night.volume, 0.01f, 0.99f);
        Assert.Equal(1f, day.volume + night.volume, 3);

        // Fifty frames more end the fade: day has stopped and night plays at full volume.
        GameHost.Execute("frames 50");
        Assert.False(day.isPlaying);
        Assert.Equal(1f, night.volume);

        AudioSource click = (AudioSource)GameStart.Get(MainGUI.instance, "m_audioSource");
        MainGUI.instance.PlayClickSFX();
        Assert.True(click.isPlaying);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void SpeedButtonsAndKeysSetTheTimeScale()
    {
        GameStart.NewGame();
        Assert.Equal(1f, Time.timeScale);
        GameHost.Click("Game speed/x0.25");
        Assert.Equal(0.25f, Time.timeScale);
        // The button of the active speed is made non-interactable.
        Assert.False(GameHost.Find("Game speed/x0.25").GetComponent<UnityEngine.UI.Button>().interactable);
        GameHost.Execute("key press R");
        Assert.Equal(1f, Time.timeScale);
        GameHost.Execute("key press T");
        Assert.Equal(0.25f, Time.timeScale);

        // U has no effect without devFeatures; with them on it sets 4, and Y sets 0.
        GameHost.Execute("key press U");
        Assert.Equal(0.25f, Time.timeScale);
        Game.instance.devFeatures = true;
        GameHost.Execute("key press U");
        Assert.Equal(4f, Time.timeScale);
        GameHost.Execute("key press Y");
        Assert.Equal(0f, Time.timeScale);
        GameHost.Click("Game speed/x1");
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void TheSavedQualityLevelIsAppliedAtStartAndTheSettingChangesIt()
    {
        // The level is saved before the game starts, so the check below sees it applied at start.
        string data = GameStart.Fresh();
        PlayerPrefs.SetInt("GAME_QUALITY_SAVE_NAME", 1);
        // SetValue with a null target writes a static field; marking the welcome as shown lets the
        // menu open without it.
        GameStart.Field(typeof(MainMenuGUI), "m_welcomeShown").SetValue(null, true);
        GameHost.Start(data, 1, null);
        GameHost.Execute("frames 5");
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        // At level 1 the scanner effect is off.
        Assert.False(MyCamera.instance.scannerEffect.enabled);

        GameHost.Click("Menu/Buttons/Settings");
        GameHost.Click("Settings/Graphics");
        // Level 1 is listed as Low.
        Assert.True(GameStart.OnScreen("Graphics quality/Value: Low"));
        GameHost.Execute("set Graphics quality 4");
        Assert.Equal(4, QualitySettings.GetQualityLevel());
        // The new level must be persisted to the prefs file.
        Assert.Contains("\"GAME_QUALITY_SAVE_NAME\": 4", Prefs(data));
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void TheDevToggleRevealsTheDebugPanelWhoseTogglesSetGameFlags()
    {
        GameStart.NewGame();
        // The debug button is absent until developer features are switched on.
        Assert.False(Shown("Debug menu"));
        GameStart.DevFeatures();
        Assert.True(Game.instance.devFeatures);

        GameHost.Click("Debug menu");
        Assert.True(Shown("Debug settings"));
        GameHost.Click("Debug settings/Free building");
        Assert.True(Game.instance.freeBuilding);
        GameHost.Click("Debug settings/Insta-build");
        Assert.True(Game.instance.isInstaBuild);
        // Close hides the debug panel again.
        GameHost.Click("Debug settings/Close");
        Assert.False(Shown("Debug settings"));
        Assert.Empty(Engine.LoggedErrors);
    }
}
