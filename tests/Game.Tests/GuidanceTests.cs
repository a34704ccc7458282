using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// Jobs 45-52: tutorial, quests, notifications, health bars and cursors, audio, game speed, quality, cheats.
public class GuidanceTests
{
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    static T Field<T>(object target, string name) { return (T)target.GetType().GetField(name, All).GetValue(target); }

    static string F(float v) { return v.ToString(CultureInfo.InvariantCulture); }

    static void MouseWorld(Vector3 p) { GameHost.Execute("mouseworld " + F(p.x) + " " + F(p.y) + " " + F(p.z)); }

    static bool OnScreen(string text) { return GameHost.ScreenTexts().Any(t => t.EndsWith(text)); }

    static bool AdviserSays(string textId) { return OnScreen("Tutorial/Dialogue/Message: " + Localization.GetText(textId)); }

    static bool Shown(string path)
    {
        try { GameHost.Find(path); return true; }
        catch (ArgumentException) { return false; }
    }

    static bool CastleButtonShown() { return BuildingsGUI.instance.GetBuildingButton(BuildingType.CASTLE).activeInHierarchy; }

    static string Prefs(string data) { return File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")); }

    static void PlaceCastle()
    {
        GameHost.Click("Castle");
        MouseWorld(Field<MapCell>(Map.instance, "m_centerCell").massCenter);
        GameHost.Execute("frames 1");
        GameHost.Execute("button press 0");
        GameHost.Execute("frames 1");
    }

    static int BarsShown() { return HpBarsGUI.instance.GetComponentsInChildren<SingleHpBarGUI>().Count(b => b.isShowing); }

    [Fact]
    public void AdviserStepsToTheCastleWhosePlacementEndsTheStageAndSkipEndsTheTutorial()
    {
        string data = GameStart.NewGame(tutorial: true);
        Assert.True(AdviserSays("tut_1"));
        Assert.True(OnScreen("Tutorial/Dialogue/Caption: " + Localization.GetText("general_adviser_name")));
        Assert.False(CastleButtonShown());

        GameHost.Click("Tutorial/Dialogue/Next");
        Assert.True(AdviserSays("tut_1_2"));
        Assert.False(Shown("Tutorial/Dialogue/Next"));
        Assert.True(CastleButtonShown());

        PlaceCastle();
        Assert.Single(Map.instance.GetBuildingsByType(BuildingType.CASTLE));
        Assert.False(Shown("Tutorial/Dialogue"));
        Assert.False(CastleButtonShown());

        ResourceManager.instance.ChangeResource(ResourceType.WOOD, -ResourceManager.instance.wood);
        GameHost.Click("Tutorial/Skip tutorial");
        Assert.False(Game.TUTORIAL_ENABLED);
        Assert.False(Shown("Tutorial/Skip tutorial"));
        Assert.Equal(250f, ResourceManager.instance.wood);
        Assert.True(Game.instance.spendFood);
        Assert.Contains("\"TUTORIAL_ENABLED\": 0", Prefs(data));
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void AQuestShowsInTheListThenCompletesPaysItsRewardAndVanishes()
    {
        GameStart.NewGame();
        ResourceManager.instance.ChangeResource(ResourceType.WOOD, -ResourceManager.instance.wood);
        QuestManager.instance.AddQuest(new QuestWood());
        Assert.True(OnScreen("Quests/Caption: Quests"));
        Assert.True(OnScreen("Quests/List/Quest(Clone)/Caption: 0/75 " + Localization.GetText("quest_wood_collected")));

        ResourceManager.instance.ChangeResource(ResourceType.WOOD, 75f);
        GameHost.Execute("frames 55");
        Assert.Equal(150f, ResourceManager.instance.wood);
        Assert.True(AdviserSays("tut_5"));
        Assert.True(OnScreen("Quests/Caption: Quests"));

        GameHost.Execute("frames 155");
        Assert.False(Shown("Quests/List/Quest(Clone)"));
        Assert.False(OnScreen("Quests/Caption: Quests"));
        Assert.Equal(150f, ResourceManager.instance.wood);
        Assert.Empty(Engine.LoggedErrors);
    }

    // Every type the code raises has its icon in the scene; an attacked worker's icon times out by itself.
    [Fact]
    public void AnAttackedWorkerRaisesANotificationThatShowsThenTimesOut()
    {
        GameStart.NewGame();
        PlaceCastle();
        WorkerAgent worker = Game.instance.agents.OfType<WorkerAgent>().First();
        worker.TakeDamage(new DamageData(1f));
        GameHost.Execute("frames 1");
        Assert.True(Shown("Notifications/WORKER_ATTACKED(Clone)"));

        GameHost.Execute("frames 210");
        Assert.False(Shown("Notifications/WORKER_ATTACKED(Clone)"));

        foreach (NotificationType type in new[] { NotificationType.UNIT_ATTACKED, NotificationType.WORKER_CANT_REACH_WORK_PLACE,
            NotificationType.SQUAD_CANT_REACH_DESTINATION, NotificationType.NOT_ENOUGHT_SPACE_FOR_SQUAD_ON_WALL })
        {
            NotificationsGUI.instance.AddTargetsToNotification(type, new List<GameObject> { worker.gameObject });
            Assert.True(NotificationsGUI.instance.HaveNotification(type));
        }
        GameHost.Execute("frames 1");
        Assert.True(Shown("Notifications/UNIT_ATTACKED(Clone)"));
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void ADamagedEnemyShowsItsBarShiftShowsAllAndTheCursorTurnsToAttackOverIt()
    {
        GameStart.NewGame();
        PlaceCastle();
        WorkerAgent worker = Game.instance.agents.OfType<WorkerAgent>().First();
        Agent orc = EnemyManager.instance.CreateAgent(AgentType.AXEMAN, worker.position + new Vector3(4f, 0f, 0f));
        GameHost.Execute("frames 1");
        int shown = BarsShown();
        GameSettings.SHOW_DAMAGED_UNITS_HEALTH = true;
        try
        {
            orc.TakeDamage(new DamageData(1f));
        }
        finally
        {
            GameSettings.SHOW_DAMAGED_UNITS_HEALTH = false;
        }
        GameHost.Execute("frames 1");
        Assert.Equal(shown + 1, BarsShown());
        Assert.True(HpBarsGUI.instance.IsBarShowing(orc));

        GameHost.Execute("key down LeftShift");
        GameHost.Execute("frames 1");
        Assert.Equal(HpBarsGUI.instance.GetComponentsInChildren<SingleHpBarGUI>(true).Length, BarsShown());
        GameHost.Execute("key up LeftShift");
        GameHost.Execute("frames 1");
        Assert.Equal(shown + 1, BarsShown());

        Agent knight = UnityEngine.Object.Instantiate(Field<GameObject>(Map.instance.GetBuildingsByType(BuildingType.CASTLE)[0], "m_startUnit"), worker.position - new Vector3(4f, 0f, 0f), Quaternion.identity).GetComponent<Agent>();
        GameHost.Execute("frames 1");
        MouseWorld(knight.position + new Vector3(0f, 1f, 0f));
        GameHost.Execute("frames 1");
        GameHost.Execute("button press 0");
        Assert.Same(knight, SelectionManager.instance.agents.Single());
        MouseWorld(orc.position + new Vector3(0f, 1f, 0f));
        GameHost.Execute("frames 2");
        Assert.Equal(CursorManager.CursorType.ATTACK, CursorManager.instance.currentCursor);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void DayMusicPlaysAndCrossfadesToNightMusicAtDuskAndAClickPlaysItsSound()
    {
        GameStart.NewGame();
        AudioSource day = Field<AudioSource>(MusicManager.instance, "m_dayAudioSource");
        AudioSource night = Field<AudioSource>(MusicManager.instance, "m_nightAudioSource");
        Assert.True(day.isPlaying);
        Assert.Equal("Day music", day.clip.name);
        Assert.False(night.isPlaying);

        Game.instance.DBGNextPhase();
        GameHost.Execute("frames 10");
        Assert.True(night.isPlaying);
        Assert.Equal("Night music", night.clip.name);
        Assert.InRange(night.volume, 0.01f, 0.99f);
        Assert.Equal(1f, day.volume + night.volume, 3);

        GameHost.Execute("frames 50");
        Assert.False(day.isPlaying);
        Assert.Equal(1f, night.volume);

        AudioSource click = Field<AudioSource>(MainGUI.instance, "m_audioSource");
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
        Assert.False(GameHost.Find("Game speed/x0.25").GetComponent<UnityEngine.UI.Button>().interactable);
        GameHost.Execute("key press R");
        Assert.Equal(1f, Time.timeScale);
        GameHost.Execute("key press T");
        Assert.Equal(0.25f, Time.timeScale);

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
        string data = TestWorld.Fresh();
        PlayerPrefs.SetInt("GAME_QUALITY_SAVE_NAME", 1);
        typeof(MainMenuGUI).GetField("m_welcomeShown", All).SetValue(null, true);
        GameHost.Start(data, 1, null);
        GameHost.Execute("frames 5");
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Assert.False(MyCamera.instance.scannerEffect.enabled);

        GameHost.Click("Menu/Buttons/Settings");
        GameHost.Click("Settings/Graphics");
        Assert.True(OnScreen("Graphics quality/Value: Low"));
        GameHost.Execute("set Graphics quality 4");
        Assert.Equal(4, QualitySettings.GetQualityLevel());
        Assert.Contains("\"GAME_QUALITY_SAVE_NAME\": 4", Prefs(data));
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void TheDevToggleRevealsTheDebugPanelWhoseTogglesSetGameFlagsAndTheCheatGrantsResources()
    {
        GameStart.NewGame();
        Assert.False(Shown("Debug menu"));
        GameHost.Execute("key press Escape");
        GameHost.Click("Pause/Settings");
        GameHost.Execute("set Developer features true");
        GameHost.Click("Settings/Back");
        GameHost.Click("Pause/Return");
        Assert.True(Game.instance.devFeatures);

        GameHost.Click("Debug menu");
        Assert.True(Shown("Debug settings"));
        GameHost.Click("Debug settings/Free building");
        Assert.True(Game.instance.freeBuilding);
        GameHost.Click("Debug settings/Insta-build");
        Assert.True(Game.instance.isInstaBuild);
        GameHost.Click("Debug settings/Close");
        Assert.False(Shown("Debug settings"));

        ResourceManager.instance.ChangeResource(ResourceType.GOLD, -ResourceManager.instance.gold);
        Engine.SetInputString("greedisgood");
        GameHost.Execute("frames 1");
        Assert.Equal(Math.Min(1000f, ResourceManager.instance.goldLimit), ResourceManager.instance.gold);
        Assert.True(ResourceManager.instance.gold > 0f);
        Assert.Empty(Engine.LoggedErrors);
    }
}
