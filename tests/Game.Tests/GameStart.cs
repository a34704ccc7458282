using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// Starts the program as a player does: into the main menu, then a new game on a generated map.
public static class GameStart
{
    // A fresh engine world for one test: its own temporary data folder and a fixed seed.
    public static string Fresh(int seed = 8)
    {
        Engine.Reset();
        string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        Engine.SetDataPath(data);
        Engine.SetSeed(seed);
        Engine.SetScreenSize(1920, 1080);
        return data;
    }

    // Seed 8 draws a new game whose start cell lies at the terrain's flat ground height of 6, so walls on it are built
    // (README: Rendering).
    public static string MainMenu(int seed = 8)
    {
        string data = Fresh(seed);
        GameHost.Start(data, seed, null);
        GameHost.Execute("frames 5");
        return data;
    }

    public static string NewGame(bool tutorial = false, int seed = 8)
    {
        string data = MainMenu(seed);
        GameHost.Execute("click New game");
        GameHost.Execute("set New game settings/Tutorial " + tutorial);
        GameHost.Execute("click Start");
        GameHost.Execute("frames 30");
        return data;
    }

    // The steps and readings the test classes share.

    // A field of the type or of one of its bases, private and static ones too.
    public static FieldInfo Field(Type type, string name)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null) return f;
        }
        throw new MissingFieldException(type.Name, name);
    }

    public static object Get(object target, string name) { return Field(target.GetType(), name).GetValue(target); }

    public static void Set(object target, string name, object value) { Field(target.GetType(), name).SetValue(target, value); }

    // The map's centre cell, where the castle goes.
    public static MapCell CentreCell() { return (MapCell)Get(Map.instance, "m_centerCell"); }

    // The pointer over a point of the world.
    public static void MouseWorld(Vector3 p)
    {
        GameHost.Execute(string.Format(CultureInfo.InvariantCulture, "mouseworld {0} {1} {2}", p.x, p.y, p.z));
    }

    // Flies the camera to the point, as a notification's fly-to does, and waits until it is there.
    public static void CameraTo(Vector3 p)
    {
        CameraHolder.instance.GoTo(p, 100f);
        Until(() => !(bool)Get(CameraHolder.instance, "m_inGoToMovement"), 300, 1);
    }

    // Points at the spot for some frames (the hover a click acts on), then presses and releases the button there.
    public static void ClickWorld(Vector3 p, int button = 0, int frames = 1)
    {
        MouseWorld(p);
        GameHost.Execute("frames " + frames);
        GameHost.Execute("button press " + button);
        GameHost.Execute("frames " + frames);
    }

    // The build menu's castle button, then a click on the centre cell; returns the placed castle.
    public static BaseBuilding PlaceCastle()
    {
        GameHost.Execute("click Buildings/Castle");
        ClickWorld(CentreCell().massCenter);
        return Map.instance.GetBuildingsByType(BuildingType.CASTLE).Single();
    }

    // From the open main menu, a new game without tutorial with these choices on the new-game panel, each
    // "CONTROL VALUE" (a dropdown's index as the player picks it).
    public static void NewGameFromMenu(params string[] choices)
    {
        GameHost.Execute("click New game");
        foreach (string choice in choices) GameHost.Execute("set New game settings/" + choice);
        GameHost.Execute("set New game settings/Tutorial false");
        GameHost.Execute("click Start");
        GameHost.Execute("frames 30");
    }

    // The castle placed with the debug insta-build on, so that it and what is placed after it stand finished at
    // once (a test turns the flag off where the builders matter); returns once its start soldiers have come out.
    public static Castle BuiltCastle()
    {
        Game.instance.isInstaBuild = true;
        Castle castle = (Castle)PlaceCastle();
        Assert.True(Until(() => castle.isBuild && Soldiers().All(s => !s.HaveCondition(Conditions.STAND_IN_BUILDING)), 600, 1));
        return castle;
    }

    // A new game without tutorial whose castle stands finished on the centre cell.
    public static Castle StartTown()
    {
        NewGame();
        return BuiltCastle();
    }

    public static List<Agent> Soldiers() { return Game.instance.agents.Where(a => a.faction == Factions.PLAYER && !(a is WorkerAgent)).ToList(); }

    // Each unit stands on the place on a wall or tower that it was sent to.
    public static bool OnTheirPlaces(List<Agent> units)
    {
        return units.All(a => a.onWallPosition != null && a.HaveCondition(Conditions.FINAL_TARGET_ON_WALL_POSITION_REACHED));
    }

    // The Developer features setting turned on from the pause menu.
    public static void DevFeatures()
    {
        GameHost.Execute("key press Escape");
        GameHost.Execute("click Pause/Settings");
        GameHost.Execute("set Developer features true");
        GameHost.Execute("click Settings/Back");
        GameHost.Execute("click Pause/Return");
    }

    // Types the text, a key press for each character.
    public static void Type(string text)
    {
        foreach (char c in text) GameHost.Execute("key press " + c);
    }

    // A point off the middle of the screen is first brought there, as a notification click moves the camera; then
    // the point is clicked.
    public static void ClickInView(Vector3 p, int button = 0)
    {
        Vector3 v = Camera.main.WorldToViewportPoint(p);
        if (v.z < 0f || Mathf.Abs(v.x - 0.5f) > 0.3f || Mathf.Abs(v.y - 0.5f) > 0.3f) CameraTo(p);
        ClickWorld(p, button, 2);
    }

    // A cell whose inside holds a square of twice the half size round its centre.
    public static bool Roomy(MapCell c, float half = 3.5f)
    {
        return new[] { -half, half }.All(d => c.IsPointInCell(c.massCenter + new Vector3(d, 0f, d), MapCell.CellAreaType.INSIDE_ROUNDED)
            && c.IsPointInCell(c.massCenter + new Vector3(d, 0f, -d), MapCell.CellAreaType.INSIDE_ROUNDED));
    }

    // Clicks the ground of the cell, beside whatever stands on it, until the cell is selected.
    static void SelectCell(MapCell cell)
    {
        foreach (Vector3 d in new[] { Vector3.zero, new Vector3(3f, 0f, 0f), new Vector3(-3f, 0f, 0f), new Vector3(0f, 0f, 3f), new Vector3(0f, 0f, -3f) })
        {
            if (!cell.IsPointInCell(cell.massCenter + d, MapCell.CellAreaType.INSIDE_ROUNDED)) continue;
            ClickInView(cell.massCenter + d);
            if (Get(Map.instance, "m_selectedCell") == cell) return;
        }
    }

    // Captures the cell nearest the start that passes the filter (by default one with room round its centre), first
    // capturing the cells on the way to it: each is selected by clicking its ground, then captured from the cell
    // panel. Cells the click does not reach or that refuse the capture (neutrals on them) are passed over.
    public static MapCell Capture(Func<MapCell, bool> want = null)
    {
        want = want ?? (c => Roomy(c));
        List<MapCell> tried = new List<MapCell>();
        Vector3 start = Map.instance.startCell.massCenter;
        for (int i = 0; i < 8; i++)
        {
            MapCell target = Map.instance.cells.Where(c => !c.captured && !c.blocked && !tried.Contains(c) && want(c))
                .OrderBy(c => Vector3.Distance(c.massCenter, start)).First();
            MapCell next = target.canBeExplored ? target : Map.instance.cells.Where(c => c.canBeExplored && !c.captured && !c.blocked && !tried.Contains(c))
                .OrderBy(c => Vector3.Distance(c.massCenter, target.massCenter)).First();
            SelectCell(next);
            try { GameHost.Click("Cell info/Capture"); }
            catch (ArgumentException) { }
            if (!next.captured) tried.Add(next);
            else if (next == target) return target;
        }
        throw new InvalidOperationException("no cell captured");
    }

    // Opens the build menu's category unless its buttons already show, then clicks the button.
    public static void Pick(string category, string button)
    {
        string path = category + " buildings/" + button;
        try { GameHost.Find(path); }
        catch (ArgumentException) { GameHost.Click("Categories/" + category); }
        GameHost.Click(path);
    }

    // The free spot of a cell nearest its centre where the building fits, clear of the others (zero if none).
    static Vector3 FreeSpot(MapCell cell, BaseBuilding building)
    {
        float hx = building.m_combatSizeX / 2f + 0.5f, hz = building.m_combatSizeZ / 2f + 0.5f;
        Vector3 best = Vector3.zero;
        float bestDistance = float.MaxValue;
        foreach (MapPoint a in cell.mapPoints)
        {
            foreach (MapPoint b in cell.mapPoints)
            {
                for (float f = 0.05f; f < 1f; f += 0.05f)
                {
                    Vector3 p = Vector3.Lerp(cell.massCenter, Vector3.Lerp(a.transform.position, b.transform.position, 0.5f), f);
                    bool fits = true;
                    for (int k = 0; k < 4; k++)
                    {
                        fits &= cell.IsPointInCell(p + new Vector3(k < 2 ? -hx : hx, 0f, k % 2 == 0 ? -hz : hz), MapCell.CellAreaType.INSIDE_ROUNDED);
                    }
                    foreach (BaseBuilding o in cell.buildings)
                    {
                        fits &= Mathf.Abs(p.x - o.position.x) > hx + o.m_combatSizeX / 2f + 0.5f || Mathf.Abs(p.z - o.position.z) > hz + o.m_combatSizeZ / 2f + 0.5f;
                    }
                    float d = Vector3.Distance(p, cell.massCenter);
                    if (fits && d < bestDistance)
                    {
                        best = p;
                        bestDistance = d;
                    }
                }
            }
        }
        return best;
    }

    // Picks the building from the build menu and clicks its ghost down on a free spot of the cell, or of the captured
    // cells nearest the start; returns the placed building.
    public static BaseBuilding Place(string category, string button, MapCell cell = null)
    {
        Pick(category, button);
        BaseBuilding ghost = Map.instance.notPlacedBuilding;
        Vector3 start = Map.instance.startCell.massCenter;
        IEnumerable<MapCell> cells = cell != null ? new[] { cell } : Map.instance.capturedArea.cells.Where(c => !c.blocked).OrderBy(c => Vector3.Distance(c.massCenter, start));
        foreach (MapCell c in cells)
        {
            Vector3 spot = FreeSpot(c, ghost);
            if (spot == Vector3.zero) continue;
            ClickInView(spot);
            if (Map.instance.notPlacedBuilding != ghost) break;
        }
        Assert.True(Map.instance.notPlacedBuilding == null && ghost.cell != null, "no room for " + button);
        return ghost;
    }

    public static BaseBuilding Built(BaseBuilding building)
    {
        Assert.True(Until(() => building.isBuild, 1500), building.name + " not built");
        return building;
    }

    // A click on the building's top, in front of what stands around it, opens its panel; where a unit stands in
    // the way, the click goes to another side of the top.
    public static void Select(BaseBuilding building)
    {
        BuildingInfoGUI panel = (BuildingInfoGUI)Get(MainGUI.instance, "m_buildingInfoGUI");
        float x = building.m_combatSizeX / 3f, z = building.m_combatSizeZ / 3f;
        foreach (Vector3 d in new[] { Vector3.zero, new Vector3(x, 0f, 0f), new Vector3(-x, 0f, 0f), new Vector3(0f, 0f, z), new Vector3(0f, 0f, -z) })
        {
            ClickInView(building.transform.TransformPoint(d) + Vector3.up * building.height * 0.9f);
            if (panel.gameObject.activeInHierarchy && panel.currentBuilding == building) return;
        }
        Assert.Fail("no panel for " + building.name);
    }

    // The cell's longest edge (its index in cellPoints), long enough for a gate.
    static int LongestEdge(MapCell cell)
    {
        var points = cell.cellPoints;
        return Enumerable.Range(0, points.Count).OrderByDescending(i => Vector3.Distance(points[i].transform.position, points[(i + 1) % points.Count].transform.position)).First();
    }

    static Vector3 EdgeMiddle(MapCell cell, int edge)
    {
        var points = cell.cellPoints;
        return Vector3.Lerp(points[edge].transform.position, points[(edge + 1) % points.Count].transform.position, 0.5f);
    }

    // Wall mode from the military menu: the pointer on the middle of the start cell's edge shows the wall ghost and
    // its price label, a click builds the edge and a right click leaves wall mode. Returns the edge's walls.
    public static List<BaseWallSegment> Wall(string button, int edge, out int price)
    {
        MapCell start = Map.instance.startCell;
        Pick("Military", button);
        MouseWorld(EdgeMiddle(start, edge));
        GameHost.Execute("frames 2");
        string label = GameHost.ScreenTexts().Single(t => t.Contains("Wall price/Price"));
        price = int.Parse(Regex.Match(label, @"<#ffffff>(\d+)</color>").Groups[1].Value);
        GameHost.Execute("button press 0");
        GameHost.Execute("button press 1");
        GameHost.Execute("frames 2");
        return start.m_aliveWalls.Where(w => w.edgeId == edge).ToList();
    }

    // The wall on the start cell's longest edge.
    public static List<BaseWallSegment> Wall(string button, out int price)
    {
        return Wall(button, LongestEdge(Map.instance.startCell), out price);
    }

    // Runs some frames (ten) at a time until done or the frames are up; tells whether it is done.
    public static bool Until(Func<bool> done, int frames, int step = 10)
    {
        for (int i = 0; i < frames && !done(); i += step) GameHost.Execute("frames " + step);
        return done();
    }

    // The screen text "path: text" of the control at the path, or null when it does not show.
    public static string Screen(string path) { return GameHost.ScreenTexts().FirstOrDefault(t => t.Contains(path + ": ")); }

    public static bool OnScreen(string text) { return GameHost.ScreenTexts().Any(t => t.EndsWith(text)); }

    // The adviser's dialogue shows the text of the id.
    public static bool AdviserSays(string textId) { return OnScreen("Tutorial/Dialogue/Message: " + Localization.GetText(textId)); }
}
