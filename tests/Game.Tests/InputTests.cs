/*
 * Feeds input through GameHost as the engine would give it and checks what the scene does:
 * tooltips and highlights that follow the pointer, where a picked building ghost appears, that an
 * exception in a click handler is logged while frames keep running, and that the resolution
 * dropdown lists the display's modes and applies a choice. Each test starts from a new game or the
 * main menu.
 */
using System;
using System.Linq;
using Host;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// Input as the engine gives it, played through the scene: hover, a build button under the pointer, errors of
// handlers and the display's modes.
public class InputTests
{
    [Fact]
    public void HoveringAButtonShowsItsTooltipUntilThePointerLeaves()
    {
        GameStart.NewGame();
        GameHost.Execute("hover Free workers");
        // The info window's tooltip text must mention a worker.
        Assert.Contains(GameHost.ScreenTexts(), t => t.StartsWith("MainGUI/Ingame/Info window/Button info(Clone)/Text: ") && t.Contains("worker"));
        Assert.True(GameHost.Find("Free workers/Highlight").GetComponent<UnityEngine.UI.Image>().enabled);

        // Moving the pointer to the screen's centre leaves the button, which removes both
        // highlight and tooltip.
        GameHost.Execute("mouse 960 540");
        GameHost.Execute("frames 1");
        Assert.False(GameHost.Find("Free workers/Highlight").GetComponent<UnityEngine.UI.Image>().enabled);
        Assert.DoesNotContain(GameHost.ScreenTexts(), t => t.Contains("Button info(Clone)"));
        Assert.Empty(Engine.LoggedErrors);
    }

    // The pointer moves onto the build button to click it, so the new ghost stands under the pointer, not on the
    // house placed last, and that house is built.
    [Fact]
    public void AGhostPickedAfterPlacingAHouseLeavesTheHouseToBeBuilt()
    {
        GameStart.StartTown();
        // Instant building is off so the house takes time to finish.
        Game.instance.isInstaBuild = false;
        BaseBuilding house = GameStart.Place("General", "House", GameStart.Capture(c => GameStart.Roomy(c, 4f)));
        GameHost.Click("General buildings/House");

        // The new ghost must stand more than 3 units from the placed house.
        Assert.True(Vector3.Distance(Map.instance.notPlacedBuilding.position, house.position) > 3f);
        GameHost.Execute("button press 1");
        // The right-button press comes while the ghost is held, and the house must still finish
        // within the bound of 1500.
        Assert.True(GameStart.Until(() => house.isBuild, 1500));
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void AnErrorInAClickHandlerIsLoggedAndTheGameGoesOn()
    {
        GameStart.NewGame();
        // This listener throws on every click of the button.
        GameHost.Find("Free workers").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => throw new InvalidOperationException("handler fault"));
        float time = Time.time;

        // Execute still reports success for the click and for the frames after it.
        Assert.True(GameHost.Execute("click Free workers"));
        Assert.True(GameHost.Execute("frames 10"));
        Assert.Contains(Engine.LoggedErrors, e => e.StartsWith("System.InvalidOperationException: handler fault"));
        // Exactly one error: the thrown exception, logged once.
        Assert.Single(Engine.LoggedErrors);
        // Game time moved on by more than 0.2 over the ten frames, so the loop kept running.
        Assert.True(Time.time > time + 0.2f);
    }

    [Fact]
    public void TheResolutionSettingOffersTheDisplaysModesAndAppliesTheChoice()
    {
        GameStart.MainMenu();
        GameHost.Execute("click Menu/Buttons/Settings");
        GameHost.Execute("click Settings/Graphics");
        TMP_Dropdown resolutions = GameHost.Find("Graphics settings/Resolution").GetComponent<TMP_Dropdown>();
        // The dropdown opens on the current 1920 by 1080 mode.
        Assert.Equal("1920:1080", resolutions.options[resolutions.value].text);
        int small = resolutions.options.FindIndex(o => o.text == "1280:720");

        GameHost.Execute("set Graphics settings/Resolution " + small);
        GameHost.Execute("set Graphics settings/Fullscreen false");
        // Both the screen size and the fullscreen flag must follow the choices.
        Assert.Equal(new[] { 1280, 720 }, new[] { Screen.width, Screen.height });
        Assert.False(Engine.fullScreen);
        Assert.Empty(Engine.LoggedErrors);
    }

    // On the display's largest mode, the first entry of the list, the first choice is applied too.
    [Fact]
    public void TheResolutionChosenFromTheLargestModeIsApplied()
    {
        GameStart.MainMenu();
        // The display size is set before the settings open, so the dropdown is built from the 2560
        // by 1440 modes.
        Engine.SetScreenSize(2560, 1440);
        GameHost.Execute("click Menu/Buttons/Settings");
        GameHost.Execute("click Settings/Graphics");
        TMP_Dropdown resolutions = GameHost.Find("Graphics settings/Resolution").GetComponent<TMP_Dropdown>();
        Assert.Equal("2560:1440", resolutions.options[resolutions.value].text);

        // 1280:720 is picked from a list whose selected entry is the largest mode.
        GameHost.Execute("set Graphics settings/Resolution " + resolutions.options.FindIndex(o => o.text == "1280:720"));
        Assert.Equal(new[] { 1280, 720 }, new[] { Screen.width, Screen.height });
    }
}
