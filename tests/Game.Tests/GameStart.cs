using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;

// Starts the program as a player does: into the main menu, then a new game on a generated map.
public static class GameStart
{
    // Seed 8 draws a new game whose start cell lies at the terrain's flat ground height of 6, so walls on it are built
    // (README: Rendering).
    public static string MainMenu(int seed = 8)
    {
        string data = TestWorld.Fresh(seed);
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

    // A new game without tutorial whose castle is placed on the centre cell.
    public static BaseBuilding StartTown()
    {
        NewGame();
        return PlaceCastle();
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
