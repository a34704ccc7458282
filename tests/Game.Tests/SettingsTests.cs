/*
 * Changes settings through the menu, checks their effect at once, and then checks again after
 * GameHost.Start restarts on the same data folder, which reads them back. Private fields are
 * reached by reflection: Mixer reads the settings screen's master mixer parameters, and
 * ForgetLocalization clears Localization's static state so the sheet and language are read again.
 * The language tests change global static state, so they restore English in finally blocks whether
 * they pass or fail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.StandIn;
using Xunit;

// The settings menu, the localization sheet and the store page.
public class SettingsTests
{
    static float Mixer(string parameter)
    {
        // Takes the first SettingsGUI in the scene, reads its private mixer, and then reads the
        // mixer's parameter dictionary; an unknown parameter name throws.
        SettingsGUI settings = Engine.SceneObjects().Select(g => g.GetComponent<SettingsGUI>()).First(c => c != null);
        AudioMixer mixer = (AudioMixer)GameStart.Get(settings, "m_masterMixer");
        return ((Dictionary<string, float>)GameStart.Get(mixer, "m_parameters"))[parameter];
    }

    // A new run of the program: the sheet and the language are read again on first use.
    static void ForgetLocalization()
    {
        // Clearing the instance and the loaded dictionary makes the next text lookup load the
        // sheet again.
        foreach (string field in new[] { "m_instance", "m_locDict" }) GameStart.Field(typeof(Localization), field).SetValue(null, null);
        GameStart.Field(typeof(Localization), "m_createInstance").SetValue(null, false);
        GameStart.Field(typeof(Localization), "m_currentLanguage").SetValue(null, Language.EN);
    }

    [Fact]
    public void SettingsChangeVolumesGrassAndDamagedHealthAndAreAppliedOnTheNextStart()
    {
        string data = GameStart.MainMenu();
        GameHost.Execute("click Menu/Buttons/Settings");
        GameHost.Execute("click Settings/Sound");
        GameHost.Execute("set Sound settings/Music volume 0.1");
        GameHost.Execute("set Sound settings/Sound volume 0.5");
        // The stored volumes match 20·log10 of the slider value: 0.1 gives -20 and 0.5 gives
        // -6.0206, compared to three decimals.
        Assert.Equal(-20f, Mixer("musicVolume"), 3);
        Assert.Equal(-6.0206f, Mixer("sfxVolume"), 3);
        GameHost.Execute("click Settings/Graphics");
        GameHost.Execute("set Graphics settings/Grass quality 0");
        Assert.Equal(GrassSettings.NONE, GrassSpawner.instance.grassQuality);
        GameHost.Execute("click Settings/General");
        GameHost.Execute("set General settings/Show damaged units health true");
        Assert.True(GameSettings.SHOW_DAMAGED_UNITS_HEALTH);

        // Cleared by hand before the restart, so a true value afterwards can only come from the
        // stored setting.
        GameSettings.SHOW_DAMAGED_UNITS_HEALTH = false;
        GameHost.Start(data, 1, null);
        GameHost.Execute("frames 5");
        Assert.Equal(-20f, Mixer("musicVolume"), 3);
        Assert.Equal(-6.0206f, Mixer("sfxVolume"), 3);
        Assert.True(GameSettings.SHOW_DAMAGED_UNITS_HEALTH);
        Assert.Equal(GrassSettings.NONE, GrassSpawner.instance.grassQuality);
        GameHost.Execute("click Menu/Buttons/Settings");
        Assert.True(GameHost.Find("General settings/Show damaged units health").GetComponent<UnityEngine.UI.Toggle>().isOn);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void ChoosingALanguageRelabelsTheMenuAndIsKeptForTheNextStart()
    {
        ForgetLocalization();
        try
        {
            string data = GameStart.MainMenu();
            Assert.Equal("Day", Localization.GetText("day"));
            GameHost.Execute("click Menu/Buttons/Settings");
            Assert.Contains("MainGUI/Settings/General settings/Language/Name: Language", GameHost.ScreenTexts());

            // Language choice 1 is Spanish, and the open menu relabels at once without a restart.
            GameHost.Execute("set General settings/Language 1");
            Assert.Contains("MainGUI/Settings/General settings/Language/Name: Idioma", GameHost.ScreenTexts());
            Assert.Contains("MainGUI/Settings/General settings/Show damaged units health/Label: Mostrar la salud de las unidades heridas", GameHost.ScreenTexts());

            // Cleared again so the restart reads the language from the saved setting and not from
            // the static left by this run.
            ForgetLocalization();
            GameHost.Start(data, 1, null);
            GameHost.Execute("frames 5");
            Assert.Equal(Language.ES, Localization.currentLanguage);
            Assert.Equal("Día", Localization.GetText("day"));
            Assert.Contains("MainGUI/Main menu/Menu/Buttons/New game/Label: Nueva partida", GameHost.ScreenTexts());
            // In the town the tutorial's buttons and the army bar's tooltip are Spanish too.
            GameHost.Execute("click New game");
            GameHost.Execute("click Start");
            GameHost.Execute("frames 30");
            Assert.Contains("MainGUI/Tutorial/Skip tutorial/Label: Saltar el tutorial", GameHost.ScreenTexts());
            GameHost.Execute("hover Army/Knights");
            Assert.Contains("MainGUI/Ingame/Info window/Button info(Clone)/Text: Caballeros", GameHost.ScreenTexts());
            Assert.Empty(Engine.LoggedErrors);
        }
        finally
        {
            // English saved back: the next start's teardown disables this scene's texts, which reads the language again.
            Localization.currentLanguage = Language.EN;
            ForgetLocalization();
        }
    }

    // With Spanish chosen the defence buttons, the wall and gate panels, the breakdowns' rows, the goods, the keys' actions and
    // the tooltips of the upgrades, the gate's lock and the taxes read the sheet's rows; back in English, English.
    [Fact]
    public void InSpanishTheTownsLabelsAndTooltipsComeFromTheSheet()
    {
        ForgetLocalization();
        try
        {
            GameStart.MainMenu();
            GameHost.Execute("click Menu/Buttons/Settings");
            GameHost.Execute("set General settings/Language 1");
            GameHost.Execute("click Settings/Keys");
            Assert.Contains("MainGUI/Settings/Keys settings/CAMERA_FORWARD/Name: Cámara adelante", GameHost.ScreenTexts());
            GameHost.Execute("click Settings/Back");
            GameStart.NewGameFromMenu();
            GameStart.BuiltCastle();
            GameStart.Type("greedisgood");
            BaseWallSegment wall = GameStart.Wall("Wood wall", out _)[0];
            Assert.Contains("MainGUI/Ingame/Buildings/Military buildings/Gate/Label: Puerta", GameHost.ScreenTexts());
            var points = Map.instance.startCell.cellPoints;
            // The fence goes two edges further round the start cell, wrapping at the end; with 6
            // points and the wall on edge 5, the fence lands on edge 1.
            BaseWallSegment fence = GameStart.Wall("Wood fence", (wall.edgeId + 2) % points.Count, out _)[0];
            GameStart.Select(fence);
            GameHost.Execute("hover Buttons/Upgrade");
            Assert.EndsWith("Text: Reconstruye la empalizada de este borde como muralla de madera.", GameStart.Screen("Info window/Button price info(Clone)/Text"));
            Assert.EndsWith("Label: Cambiar de lado", GameStart.Screen("Buttons/Change side/Label"));

            // The gate point lying on the wall's edge, which runs from points[edgeId] to the next
            // point, wrapping round.
            GatePoint gatePoint = GatePointsManger.instance.gatePoints.First(g => g.IsOnEdge(points[wall.edgeId], points[(wall.edgeId + 1) % points.Count]));
            GameStart.Pick("Military", "Gate");
            GameStart.MouseWorld(gatePoint.position);
            // One frame lets the gate ghost move to the mouse before the left button press places
            // it.
            GameHost.Execute("frames 1");
            GameHost.Execute("button press 0");
            GameHost.Execute("frames 2");
            GameStart.Select(Map.instance.GetBuildingsByType(BuildingType.GATE_WOOD).Single());
            GameHost.Execute("hover Buttons/Lock gate");
            Assert.EndsWith("Label: Bloquear la puerta", GameStart.Screen("Buttons/Lock gate/Label"));
            Assert.EndsWith("Text: Bloquea o desbloquea la puerta: una puerta bloqueada sigue abierta o cerrada al anochecer y al amanecer.",
                GameStart.Screen("Info window/Button info(Clone)/Text"));

            GameHost.Execute("hover Stats/Gold");
            Assert.EndsWith("Name: Reservas", GameStart.Screen("Gold info(Clone)/Rows/Stock/Name"));
            ResourceManager.instance.AddSpecialResource(SpecialResourcesType.LEAGHER_BOAR);
            GameHost.Execute("hover Stats/Goods");
            Assert.EndsWith("Name: Cuero de jabalí", GameStart.Screen("Goods info(Clone)/Rows/LEAGHER_BOAR/Name"));

            GameStart.Type("greedisgood");
            GameStart.Select(GameStart.Built(GameStart.Place("General", "Treasury", GameStart.Capture())));
            GameHost.Execute("hover Treasury/High tax");
            Assert.Contains("Text: Impuesto alto: mucho oro, mucha ira.\nPor persona: ", GameStart.Screen("Info window/Button info(Clone)/Text"));

            GameHost.Execute("key press Escape");
            GameHost.Execute("click Pause/Settings");
            GameHost.Execute("set General settings/Language 0");
            GameHost.Execute("click Settings/Keys");
            Assert.Contains("MainGUI/Settings/Keys settings/CAMERA_FORWARD/Name: Camera forward", GameHost.ScreenTexts());
            GameHost.Execute("click Settings/Back");
            GameHost.Execute("click Pause/Return");
            GameHost.Execute("hover Treasury/High tax");
            Assert.Contains("Text: High tax: much gold, much anger.\nPer person: ", GameStart.Screen("Info window/Button info(Clone)/Text"));
            Assert.Empty(Engine.LoggedErrors);
        }
        finally
        {
            // English is restored and the statics are cleared, so later tests in the same process
            // start in English even if this one fails.
            Localization.currentLanguage = Language.EN;
            ForgetLocalization();
        }
    }

    [Fact]
    public void TheWishlistButtonOpensTheStorePageInTheBrowser()
    {
        GameStart.MainMenu();
        GameHost.Execute("click Menu/Buttons/Wishlist");
        // The URL the button opened is kept before the field is cleared for the static call.
        string opened = Engine.openedURL;
        // The page the game's own wishlist call opens.
        Engine.openedURL = null;
        MainMenuGUI.AddToWishlistStatic();
        Assert.NotNull(opened);
        // The button and the static wishlist call open the same page.
        Assert.Equal(Engine.openedURL, opened);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void TheKeysPageRebindsForwardAndTheNewKeyMovesTheCamera()
    {
        GameStart.MainMenu();
        GameHost.Execute("click Menu/Buttons/Settings");
        GameHost.Execute("click Settings/Keys");
        GameHost.Execute("click Keys settings/CAMERA_FORWARD/Key");
        Assert.Contains("MainGUI/Settings/Keys settings/CAMERA_FORWARD/Key/Label: Press any key", GameHost.ScreenTexts());
        GameHost.Execute("key press K");
        Assert.Contains("MainGUI/Settings/Keys settings/CAMERA_FORWARD/Key/Label: K", GameHost.ScreenTexts());
        GameHost.Execute("click Settings/Back");

        GameStart.NewGameFromMenu();
        Transform holder = CameraHolder.instance.transform;
        float z = holder.position.z;
        GameHost.Execute("key down W");
        GameHost.Execute("frames 10");
        GameHost.Execute("key up W");
        // After the rebind W no longer moves the camera holder, to three decimals, while K moves
        // it more than 3 units forward in z.
        Assert.Equal(z, holder.position.z, 3);
        GameHost.Execute("key down K");
        GameHost.Execute("frames 10");
        GameHost.Execute("key up K");
        Assert.True(holder.position.z - z > 3f, "K " + holder.position);
        Assert.Empty(Engine.LoggedErrors);
    }
}
