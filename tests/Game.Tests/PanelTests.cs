using System.Globalization;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// The panels' controls, played through the scene: tooltips, the building and unit panels' buttons, notifications and
// the day/night panel.
public class PanelTests
{
    static string F(float v) { return v.ToString(CultureInfo.InvariantCulture); }

    static void ClickWorld(Vector3 p)
    {
        GameHost.Execute("mouseworld " + F(p.x) + " " + F(p.y) + " " + F(p.z));
        GameHost.Execute("frames 1");
        GameHost.Execute("button press 0");
        GameHost.Execute("frames 1");
    }

    static bool OnScreen(string text) { return GameHost.ScreenTexts().Any(t => t.Contains(text)); }

    // A new game with the developer features turned on in the settings and the castle placed on the centre cell.
    static Castle NewGameWithCastle()
    {
        GameStart.NewGame();
        GameHost.Execute("key press Escape");
        GameHost.Execute("click Pause/Settings");
        GameHost.Execute("click Developer features");
        GameHost.Execute("click Settings/Back");
        GameHost.Execute("click Return");
        MapCell centre = (MapCell)typeof(Map).GetField("m_centerCell", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Map.instance);
        GameHost.Execute("click Castle");
        ClickWorld(centre.massCenter);
        return (Castle)Map.instance.GetBuildingsByType(BuildingType.CASTLE)[0];
    }

    [Fact]
    public void Explore()
    {
        Castle castle = NewGameWithCastle();
        GameHost.Execute("frames 60");
        ClickWorld(castle.position + Vector3.up * 2f);
        System.IO.File.WriteAllLines("/tmp/panels-explore0.txt", GameHost.ScreenTexts().Concat(Engine.LoggedErrors));
        GameHost.Execute("click Construction/Dev/Finish");
        GameHost.Execute("frames 100");
        System.IO.File.WriteAllLines("/tmp/panels-explore.txt", GameHost.ScreenTexts().Concat(Engine.LoggedErrors).Append("built " + castle.isBuild + " dev " + Game.instance.devFeatures));
    }
}
