using System;
using System.Linq;
using Host;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// Input as the engine gives it, played through the scene: typed characters, the mouse wheel, hover, errors of
// handlers, the tax toggles as one group and the display's modes.
public class InputTests
{
    // A new game whose castle, placed from the build menu on the centre cell, is finished at once.
    static void Town()
    {
        GameStart.NewGame();
        Game.instance.isInstaBuild = true;
        GameStart.PlaceCastle();
        GameHost.Execute("frames 5");
    }

    [Fact]
    public void TheCheatTypedAsKeysFillsTheStores()
    {
        Town();
        ResourceManager rm = ResourceManager.instance;
        Assert.True(rm.gold < rm.goldLimit && rm.wood < rm.woodLimit && rm.stone < rm.stoneLimit);
        foreach (char c in "greedisgood") GameHost.Execute("key press " + c);

        // 1000 of each is added, up to the storage caps.
        Assert.Equal(new[] { rm.goldLimit, rm.woodLimit, rm.stoneLimit }, new[] { rm.gold, rm.wood, rm.stone });
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void TheMouseWheelZoomsTheCamera()
    {
        GameStart.NewGame();
        float height = Camera.main.transform.position.y;
        GameHost.Execute("scroll 10");
        GameHost.Execute("frames 50");
        float inHeight = Camera.main.transform.position.y;
        GameHost.Execute("scroll -10");
        GameHost.Execute("frames 50");

        Assert.True(inHeight < height - 0.5f);
        Assert.True(Camera.main.transform.position.y > inHeight + 0.5f);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void HoveringAButtonShowsItsTooltipUntilThePointerLeaves()
    {
        GameStart.NewGame();
        GameHost.Execute("hover Free workers");
        Assert.Contains(GameHost.ScreenTexts(), t => t.StartsWith("MainGUI/Ingame/Info window/Button info(Clone)/Text: ") && t.Contains("worker"));
        Assert.True(GameHost.Find("Free workers/Highlight").GetComponent<UnityEngine.UI.Image>().enabled);

        GameHost.Execute("mouse 960 540");
        GameHost.Execute("frames 1");
        Assert.False(GameHost.Find("Free workers/Highlight").GetComponent<UnityEngine.UI.Image>().enabled);
        Assert.DoesNotContain(GameHost.ScreenTexts(), t => t.Contains("Button info(Clone)"));
        Assert.Empty(Engine.LoggedErrors);
    }

    // A cell next to the centre with room for a building round its middle, selected by clicking its ground and
    // captured from its panel.
    static MapCell CaptureNext()
    {
        Vector3[] corners = { new Vector3(4f, 0f, 4f), new Vector3(4f, 0f, -4f), new Vector3(-4f, 0f, 4f), new Vector3(-4f, 0f, -4f) };
        MapCell next = Map.instance.cells.Where(c => c.canBeExplored && !c.captured && corners.All(d => c.IsPointInCell(c.massCenter + d, MapCell.CellAreaType.INSIDE_ROUNDED)))
            .OrderBy(c => Vector3.Distance(c.massCenter, Map.instance.startCell.massCenter)).First();
        GameStart.ClickWorld(next.massCenter);
        GameHost.Click("Cell info/Capture");
        Assert.True(next.captured);
        return next;
    }

    static BaseBuilding Place(string name, Vector3 p)
    {
        GameHost.Click("General buildings/" + name);
        BaseBuilding building = Map.instance.notPlacedBuilding;
        GameStart.ClickWorld(p);
        Assert.Null(Map.instance.notPlacedBuilding);
        return building;
    }

    // The pointer moves onto the build button to click it, so the new ghost stands under the pointer, not on the
    // house placed last, and that house is built.
    [Fact]
    public void AGhostPickedAfterPlacingAHouseLeavesTheHouseToBeBuilt()
    {
        Town();
        Game.instance.isInstaBuild = false;
        GameHost.Click("Categories/General");
        BaseBuilding house = Place("House", CaptureNext().massCenter);
        GameHost.Click("General buildings/House");

        Assert.True(Vector3.Distance(Map.instance.notPlacedBuilding.position, house.position) > 3f);
        GameHost.Execute("button press 1");
        Assert.True(GameStart.Until(() => house.isBuild, 1500));
        Assert.Empty(Engine.LoggedErrors);
    }

    // The four tax toggles are one group: choosing one turns the others off.
    [Fact]
    public void TheTaxGoesFromHighBackToNone()
    {
        Town();
        GameHost.Click("Categories/General");
        BaseBuilding treasury = Place("Treasury", CaptureNext().massCenter);
        GameHost.Execute("frames 5");
        GameStart.ClickWorld(treasury.position + Vector3.up * treasury.height * 0.5f);
        GameHost.Click("Treasury/High tax");
        Assert.Equal(TaxType.MAX, TaxManager.instance.currentTax.type);
        Assert.False(GameHost.Find("Treasury/No tax").GetComponent<UnityEngine.UI.Toggle>().isOn);

        GameHost.Click("Treasury/No tax");
        Assert.Equal(TaxType.NONE, TaxManager.instance.currentTax.type);
        Assert.False(GameHost.Find("Treasury/High tax").GetComponent<UnityEngine.UI.Toggle>().isOn);
        GameHost.Click("Treasury/No tax");
        Assert.True(GameHost.Find("Treasury/No tax").GetComponent<UnityEngine.UI.Toggle>().isOn);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void AnErrorInAClickHandlerIsLoggedAndTheGameGoesOn()
    {
        GameStart.NewGame();
        GameHost.Find("Free workers").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => throw new InvalidOperationException("handler fault"));
        float time = Time.time;

        Assert.True(GameHost.Execute("click Free workers"));
        Assert.True(GameHost.Execute("frames 10"));
        Assert.Contains(Engine.LoggedErrors, e => e.StartsWith("System.InvalidOperationException: handler fault"));
        Assert.Single(Engine.LoggedErrors);
        Assert.True(Time.time > time + 0.2f);
    }

    [Fact]
    public void TheResolutionSettingOffersTheDisplaysModesAndAppliesTheChoice()
    {
        GameStart.MainMenu();
        GameHost.Execute("click Menu/Buttons/Settings");
        GameHost.Execute("click Settings/Graphics");
        TMP_Dropdown resolutions = GameHost.Find("Graphics settings/Resolution").GetComponent<TMP_Dropdown>();
        Assert.Equal("1920:1080", resolutions.options[resolutions.value].text);
        int small = resolutions.options.FindIndex(o => o.text == "1280:720");

        GameHost.Execute("set Graphics settings/Resolution " + small);
        GameHost.Execute("set Graphics settings/Fullscreen false");
        Assert.Equal(new[] { 1280, 720 }, new[] { Screen.width, Screen.height });
        Assert.False(Engine.fullScreen);
        Assert.Empty(Engine.LoggedErrors);
    }
}
