/*
 * Saves and loads towns through the pause menu and the saves list, then compares the loaded world
 * with the saved one. Helpers wrap the UI steps: Save and Load open the pause menu with Escape,
 * ClickSave picks a row in a saves list, and World reduces map, buildings and resources to one
 * string that each load must reproduce. A save is the four files in s_endings, which are written
 * and deleted together. Tests that change the static new-game settings replace them at the end so
 * later tests start from defaults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// Saving through the pause menu, loading and deleting through the saves list, and the autosave.
public class SaveLoadTests
{
    /// <summary>
    /// The files one save writes under saves/, named after the save: "town" gives saves/town.json,
    /// saves/town_voronoi.bytes and so on.
    /// </summary>
    static readonly string[] s_endings = { ".json", "_voronoi.bytes", ".terrain", "_settings.bytes" };

    static void Save(string name)
    {
        GameHost.Execute("key press Escape");
        GameHost.Execute("click Pause/Save game");
        GameHost.Execute("set Save name " + name);
        GameHost.Execute("click Save/Save");
        // The final Escape closes the pause menu, so each call returns to the running game.
        GameHost.Execute("key press Escape");
    }

    // Clicks the row of the given save, as the EventSystem does.
    static void ClickSave(string name)
    {
        // First takes the first active SaveItem whose child text is exactly the name and throws if
        // none matches; rows in closed lists are skipped through activeInHierarchy.
        SaveItem row = Engine.SceneObjects().Select(g => g.GetComponent<SaveItem>())
            .First(s => s != null && s.gameObject.activeInHierarchy && s.GetComponentInChildren<TMPro.TMP_Text>().text == name);
        row.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        // One engine step follows the click, as a frame would after a real click.
        Engine.Step(1);
    }

    static void Load(string name)
    {
        GameHost.Execute("key press Escape");
        GameHost.Execute("click Pause/Load game");
        ClickSave(name);
        GameHost.Execute("click Load/Load");
        GameHost.Execute("frames 5");
    }

    /// <summary>
    /// For example, data "d", name "town" and ending ".json" give d/saves/town.json.
    /// </summary>
    static string SavePath(string data, string name, string ending) { return Path.Combine(data, "saves", name + ending); }

    static bool SaveButtonEnabled()
    {
        GameHost.Execute("key press Escape");
        // Read while the pause menu is open, then Escape closes it again, so the game is not left
        // paused.
        bool enabled = GameHost.Find("Pause/Save game").GetComponent<UnityEngine.UI.Button>().interactable;
        GameHost.Execute("key press Escape");
        return enabled;
    }

    [Fact]
    public void SavingFromThePauseMenuNeedsACastleWritesTheSaveAndAsksBeforeOverwriting()
    {
        string data = GameStart.NewGame();
        Assert.False(SaveButtonEnabled());
        GameStart.PlaceCastle();
        Assert.True(SaveButtonEnabled());

        Save("town");
        Assert.All(s_endings, e => Assert.True(File.Exists(SavePath(data, "town", e)), e));

        // Gold is changed after the first save, so the overwritten file can be told apart from it.
        ResourceManager.instance.ChangeResource(ResourceType.GOLD, -100f);
        GameHost.Execute("key press Escape");
        GameHost.Execute("click Pause/Save game");
        ClickSave("town");
        // Saving again on the picked row brings up the override question, and only after Yes is
        // the new gold checked in the file.
        GameHost.Execute("click Save/Save");
        Assert.Contains(GameHost.ScreenTexts(), t => t.Contains("Override save/Text: Save \"town\" already exist."));
        GameHost.Execute("click Override save/Yes");
        Assert.Contains("\"gold\":400.0", File.ReadAllText(SavePath(data, "town", ".json")));
        Assert.Empty(Engine.LoggedErrors);
    }

    static string World()
    {
        Map map = Map.instance;
        ResourceManager r = ResourceManager.instance;
        return string.Join(";", map.cells.Select(c => c.id + (c.captured ? "c" : ""))) + "|"
            + string.Join(";", map.buildings.Select(b => b.type + FormattableString.Invariant($"@{b.position.x:F1},{b.position.z:F1}")).OrderBy(b => b)) + "|"
            + string.Join(";", new[] { ResourceType.GOLD, ResourceType.WOOD, ResourceType.STONE, ResourceType.FOOD }.Select(t => r.GetResource(t)));
    }

    // The load restores the save's own map, not the menu backdrop, and its settings; the house is not charged
    // twice; the load flags are cleared, so a second load is not refused.
    [Fact]
    public void ASaveLoadsBackIntoTheSameWorldAndSettingsAndASecondLoadWorks()
    {
        GameStart.NewGame();
        GameStart.PlaceCastle();
        GameStart.Place("General", "House", Map.instance.startCell);
        Assert.Single(Map.instance.GetBuildingsByType(BuildingType.HOUSE));
        NewGameSettings.s_currentGameSettings.combatDifficulty = CombatDifficulty.HERO;
        ResourceManager.instance.ChangeResource(ResourceType.GOLD, -123f);
        Save("town");
        string saved = World();
        Map before = Map.instance;
        // Fresh settings, so HERO after the load can only have come from the save.
        NewGameSettings.s_currentGameSettings = new NewGameSettings();

        Load("town");
        Assert.NotSame(before, Map.instance);
        Assert.Equal(saved, World());
        Assert.NotNull(Map.instance.GetMainTarget());
        Assert.Equal(CombatDifficulty.HERO, NewGameSettings.s_currentGameSettings.combatDifficulty);

        Map first = Map.instance;
        // Loading again from a game that was itself loaded must also build a new map with the same
        // world.
        Load("town");
        Assert.NotSame(first, Map.instance);
        Assert.Equal(saved, World());
        Assert.False(Game.IN_SAVE_LOAD_GAME);
        Assert.Empty(Engine.LoggedErrors);
        // The settings object is static, so HERO would otherwise carry into later tests.
        NewGameSettings.s_currentGameSettings = new NewGameSettings();
    }

    // Knights standing on a wall when the game is saved stand on its places after the load and answer an order down
    // to open ground.
    [Fact]
    public void KnightsOnAWallWhenSavedFollowAnOrderDownAfterTheLoad()
    {
        GameStart.StartTown();
        List<BaseWallSegment> walls = GameStart.Wall("Wood wall", out _);
        BaseWallSegment wall = walls[walls.Count / 2];
        GameHost.Click("Army/Knights");
        // A click on top of the middle segment sends the knights up onto the wall; the save waits
        // until every knight stands on its place.
        GameStart.ClickInView(wall.position + Vector3.up * wall.height, 1);
        Assert.True(GameStart.Until(() => GameStart.OnTheirPlaces(GameStart.Soldiers()), 1500));
        Save("wall");

        Load("wall");
        List<Agent> knights = GameStart.Soldiers();
        Assert.True(GameStart.OnTheirPlaces(knights));
        // A point 40% of the way from the wall toward the start cell's mass center, off the wall.
        Vector3 down = Vector3.Lerp(wall.position, Map.instance.startCell.massCenter, 0.4f);
        GameHost.Click("Army/Knights");
        GameStart.ClickInView(down, 1);
        // Every knight must come within 3 units of that point and stand on terrain rather than on
        // the wall.
        Assert.True(GameStart.Until(() => knights.All(k => Vector3.Distance(k.position, down) < 3f && k.surfaceType == SurfaceType.TERRAIN), 1000));
        Assert.Empty(Engine.LoggedErrors);
    }

    // Knights sent at an orc that dies before the save, beside another, look for enemies round the spot where it fell
    // after the load.
    [Fact]
    public void KnightsSentAtAnOrcThatFellBeforeTheSaveThinkOnAfterTheLoad()
    {
        GameStart.StartTown();
        List<Agent> knights = GameStart.Soldiers();
        // The orc is 12 units east of the first knight, and a second one stands a unit further, so
        // an enemy is still near after the first dies.
        Agent orc = EnemyManager.instance.CreateAgent(AgentType.AXEMAN, knights[0].position + new Vector3(12f, 0f, 0f));
        EnemyManager.instance.CreateAgent(AgentType.AXEMAN, knights[0].position + new Vector3(13f, 0f, 1f));
        GameHost.Click("Army/Knights");
        GameStart.ClickWorld(orc.position + Vector3.up, 1);
        Assert.Contains(knights, k => k.HaveCondition(Conditions.ATTACK_ENEMY_FROM_USER_PICK));
        // The orc dies after the order was taken, so the save holds knights whose picked target is
        // dead.
        orc.TakeDamage(new DamageData(orc.maxHealth));
        Save("fallen");

        Load("fallen");
        // After the load the knights get 100 frames to choose a new target; the check is that no
        // errors are logged.
        GameHost.Execute("frames 100");
        Assert.Empty(Engine.LoggedErrors);
    }

    static string[] SaveRows()
    {
        // Keeps the text after the last ": " of each row under the saves list, which is the save's
        // name, in screen order.
        return GameHost.ScreenTexts().Where(t => t.Contains("/Saves/List/")).Select(t => t.Substring(t.LastIndexOf(": ") + 2)).ToArray();
    }

    [Fact]
    public void TheMainMenuListsSavesNewestFirstShowsTheirSettingsDeletesOneAndLoadsTheOther()
    {
        string data = GameStart.NewGame();
        GameStart.PlaceCastle();
        NewGameSettings.s_currentGameSettings.combatDifficulty = CombatDifficulty.HERO;
        Save("first");
        Save("second");
        GameHost.Execute("key press Escape");
        GameHost.Execute("click Pause/Main menu");
        // Yes leaves without saving; the two saves made earlier stay.
        GameHost.Execute("click No save message/Yes");
        GameHost.Execute("frames 3");

        GameHost.Execute("click Menu/Buttons/Load game");
        // The newest save comes first, so "second" is listed before "first".
        Assert.Equal(new[] { "second", "first" }, SaveRows());
        ClickSave("first");
        // Picking a row shows that save's settings; HERO reads "6 - hero".
        Assert.Contains("MainGUI/Load/Game settings info/Combat difficulty: 6 - hero", GameHost.ScreenTexts());
        // Delete removes all four files of the picked save and leaves the other save's files in
        // place.
        GameHost.Execute("click Load/Delete");
        Assert.Equal(new[] { "second" }, SaveRows());
        Assert.All(s_endings, e => Assert.False(File.Exists(SavePath(data, "first", e)), e));
        Assert.All(s_endings, e => Assert.True(File.Exists(SavePath(data, "second", e)), e));

        ClickSave("second");
        GameHost.Execute("click Load/Load");
        GameHost.Execute("frames 5");
        Assert.False(Game.IN_MAIN_MENU);
        Assert.DoesNotContain(GameHost.ScreenTexts(), t => t.Contains("Main menu/Menu"));
        Assert.NotNull(Map.instance.GetMainTarget());
        Assert.Empty(Engine.LoggedErrors);
        NewGameSettings.s_currentGameSettings = new NewGameSettings();
    }

    // Also: the pause menu's Save is refused at night.
    [Fact]
    public void TheBuiltCastleAndEachDawnAutosaveIntoThreeRotatingSlots()
    {
        string data = GameStart.NewGame();
        // Insta build finishes the castle at once, and its completion writes autosave_1 within 62
        // frames.
        Game.instance.isInstaBuild = true;
        GameStart.PlaceCastle();
        GameHost.Execute("frames 62");
        Assert.True(File.Exists(SavePath(data, "autosave_1", ".json")));

        // The first phase change starts night, when Save is disabled and nothing is autosaved; the
        // second brings dawn, which writes autosave_2.
        Game.instance.NextPhase(false);
        GameHost.Execute("frames 40");
        Assert.False(SaveButtonEnabled());
        Assert.False(File.Exists(SavePath(data, "autosave_2", ".json")));
        Game.instance.NextPhase(false);
        GameHost.Execute("frames 40");
        Assert.True(File.Exists(SavePath(data, "autosave_2", ".json")));

        // Two more autosaves fill slot 3 and then wrap round to slot 1, so no autosave_4 appears,
        // and autosave_1 is newest, then 3, then 2.
        Map.instance.AutoSave();
        GameHost.Execute("frames 5");
        Map.instance.AutoSave();
        GameHost.Execute("frames 5");
        Assert.False(File.Exists(SavePath(data, "autosave_4", ".json")));
        Assert.True(File.GetLastWriteTimeUtc(SavePath(data, "autosave_1", ".json")) > File.GetLastWriteTimeUtc(SavePath(data, "autosave_3", ".json")));
        Assert.True(File.GetLastWriteTimeUtc(SavePath(data, "autosave_3", ".json")) > File.GetLastWriteTimeUtc(SavePath(data, "autosave_2", ".json")));
        Assert.Empty(Engine.LoggedErrors);
    }

    // A loaded town gets its build menu back, so a house can be bought, and its day keeps the length it had when
    // saved: on the second day that is the first day's length, set at the last dusk.
    [Fact]
    public void ALoadedTownBuildsAgainAndItsDayLastsAsLongAsTheSavedOne()
    {
        GameStart.NewGame();
        GameStart.PlaceCastle();
        // The wave is set to 2 so the town is on its second day when the timer text is read and
        // saved.
        EnemyManager.instance.wave = 2;
        GameHost.Execute("frames 1");
        string timer = GameStart.Screen("Day night/Time");
        Save("town");

        Load("town");
        Assert.Equal(timer, GameStart.Screen("Day night/Time"));
        // An active General category means the build menu is back after the load.
        Assert.True(GameHost.Find("Categories/General").activeInHierarchy);
        GameStart.Place("General", "House", Map.instance.startCell);
        Assert.Single(Map.instance.GetBuildingsByType(BuildingType.HOUSE));
        Assert.Empty(Engine.LoggedErrors);
    }
}
