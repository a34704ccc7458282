/*
 * Builds the whole interface of the scene in code and hands each finished piece to the game's
 * handler components. BuildGUI makes the event system and the 1920x1080 canvas, then the in-game
 * HUD, then the standalone menus, and finally passes them all to MainGUI. Small widget builders
 * create each control, give it a label and bind its event to a handler method by name. Labels
 * whose English text appears in the localization sheet also get that sheet's id; the sheet is read
 * once and cached in s_sheetIds. Panels that other panels open are built first so they can be
 * passed in, which is why loading, settings, load and save come before pause and the main menu.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    // The interface half of the scene: the canvas "MainGUI" with the in-game HUD, the main menu and the menus,
    // wired to the game's handlers as the scene file wired them.
    public static partial class GameScene
    {
        /// <summary>
        /// Kept after BuildGUI returns, so other members of this class can reach the stats panel,
        /// the canvas and the drag-selection rectangle without searching the hierarchy.
        /// </summary>
        static StatsGUI s_statsGUI;
        static GameObject s_canvas;
        /// <summary>
        /// The rect of the "Selection" object, and the rect of the "Image" child that draws the
        /// selection box.
        /// </summary>
        static RectTransform s_selectionSquare, s_selectionSquareImage;

        /// <summary>
        /// The order of calls matters: the stats and day-night panels must exist before MainGUI
        /// receives them, and the menus that the pause and main menu open are built first so they
        /// can be passed to those builders as arguments.
        /// </summary>
        static void BuildGUI(List<GameObject> roots)
        {
            Add<EventSystem>(Root("EventSystem", roots));
            GameObject canvas = Root("MainGUI", roots);
            s_canvas = canvas;
            canvas.AddComponent<RectTransform>().sizeDelta = new Vector2(1920f, 1080f);
            Add<Canvas>(canvas);
            Add<CanvasScaler>(canvas);
            // Every handler bound to MainGUI below targets this instance, so it is added before
            // any widget that calls it.
            MainGUI mainGUI = Add<MainGUI>(canvas);

            GameObject ingame = Ui("Ingame", canvas);
            GameObject selection = Ui("Selection", ingame);
            // The cast is valid because Ui always gives its object a RectTransform.
            s_selectionSquare = (RectTransform)selection.transform;
            s_selectionSquareImage = Img(selection, "Image").rectTransform;
            StatsGUI stats = BuildStats(ingame);
            DayNightGUI dayNight = BuildDayNight(ingame);
            TutorialGUI tutorial = BuildTutorial(canvas);
            BuildHud(ingame);
            BuildInfoGUIs(ingame, mainGUI);

            LoadingGUI loading = BuildLoading(canvas);
            GameObject settings = BuildSettings(canvas);
            GameObject load = BuildLoad(canvas);
            GameObject save = BuildSave(canvas);
            // The pause menu gets the same save, load and loading objects that MainGUI and the
            // main menu use, so both routes open one shared panel.
            GameObject pause = BuildPause(canvas, mainGUI, save, load, loading);
            GameObject mainMenu = BuildMainMenu(canvas, settings, load, loading);
            // The game-over panel and both of its captions start inactive; GameOverGUI decides
            // which caption to show.
            GameObject gameOver = Ui("Game over", canvas, false);
            GameOverGUI gameOverGUI = Add<GameOverGUI>(gameOver, "m_winCaption", Label(gameOver, "Win", "Victory!", false),
                "m_defeatCaption", Label(gameOver, "Defeat", "Defeat", false));
            GameObject saveIndicator = Ui("Save indicator", canvas);
            Label(saveIndicator, "Text", "Saving...");

            // The field names and values alternate in pairs, so each name must be directly
            // followed by the object meant for it. Camera and debug settings are built inline here
            // because MainGUI is their only holder.
            Set(mainGUI, "m_ingameGUI", ingame, "m_mainMenuGUI", mainMenu, "m_gameOverGUI", gameOverGUI,
                "m_statsGUI", stats, "m_settingsGUI", settings, "m_pauseGUI", pause, "m_saveIndicatorGUI", saveIndicator,
                "m_cameraSettingsGUI", BuildCameraSettings(canvas, ingame, mainGUI), "m_debugGameSettingsGUI", BuildDebugSettings(canvas, ingame, mainGUI),
                "m_dayNightGUI", dayNight, "loadingGUI", loading, "m_tutorialGUI", tutorial,
                "m_versionInfo", Label(canvas, "Version", "").GetComponent<TMP_Text>(), "m_audioSource", Add<AudioSource>(canvas));
            // Set last, after the stats panel is fully built.
            s_statsGUI = stats;
        }

        // ---- widgets ----

        static GameObject Ui(string name, GameObject parent, bool active = true)
        {
            // Every interface object goes through here, so each one has a RectTransform and can be
            // laid out on the canvas.
            GameObject g = Go(name, parent, active);
            g.AddComponent<RectTransform>();
            return g;
        }

        // A text; where the localization sheet holds it, it carries a LocalizedText with the sheet's id.
        static GameObject Label(GameObject parent, string name, string text, bool active = true)
        {
            GameObject g = Ui(name, parent, active);
            // The text is set before the lookup, so a string that is missing from the sheet still
            // shows as written, only without localization.
            Add<TextMeshProUGUI>(g).text = text;
            string id = SheetId(text);
            // The build type is passed along with the id, so LocalizedText gets both.
            if (id != null) Add<LocalizedText>(g, "m_id", id, "m_buildType", global::BuildSettings.buildType);
            return g;
        }

        /// <summary>
        /// Built lazily by SheetId and shared by every label for the rest of the session, mapping
        /// English text to row id.
        /// </summary>
        static Dictionary<string, string> s_sheetIds;

        // The id of the sheet's row whose English text is this (the first such row), or null.
        static string SheetId(string english)
        {
            // Only the first call reads the file; later calls only look the text up in the
            // dictionary.
            if (s_sheetIds == null)
            {
                s_sheetIds = new Dictionary<string, string>();
                XNamespace ss = "urn:schemas-microsoft-com:office:spreadsheet";
                foreach (XElement row in XDocument.Load(DataPath("xmlLocalization.xml")).Descendants(ss + "Row"))
                {
                    // In each Row, the first Cell holds the id and the second holds the English
                    // text.
                    List<XElement> cells = new List<XElement>(row.Elements(ss + "Cell"));
                    // TryAdd keeps the first row for a given English text. For example, if rows
                    // ("btn_back","Back") and ("menu_back","Back") both exist, "Back" maps to
                    // btn_back.
                    s_sheetIds.TryAdd(cells[1].Value, cells[0].Value);
                }
            }
            string id;
            // A text with no row returns null, and Label then adds no LocalizedText.
            return s_sheetIds.TryGetValue(english, out id) ? id : null;
        }

        static TextMeshProUGUI Text(GameObject parent, string name, string text = "")
        {
            // A Label whose TextMeshProUGUI is returned directly, for holders that need the text
            // component rather than the object.
            return Label(parent, name, text).GetComponent<TextMeshProUGUI>();
        }

        static Image Img(GameObject parent, string name, bool active = true)
        {
            return Add<Image>(Ui(name, parent, active));
        }

        // A button named as the player reads it, its click bound to target.method (with an optional fixed argument).
        static GameObject Btn(GameObject parent, string text, Object target, string method, object argument = null, bool active = true)
        {
            // The object is named after the visible text, so other code can later find the button
            // by that name, as BuildHud does with "Workers".
            GameObject g = Ui(text, parent, active);
            Add<Image>(g);
            Button button = Add<Button>(g);
            // A null target leaves the button unbound; callers then bind it themselves, for
            // example to a component that is added to the button afterwards.
            if (target != null) Engine.AddPersistentListener(button.onClick, target, method, argument);
            Label(g, "Label", text);
            return g;
        }

        static TMP_Dropdown Dropdown(GameObject parent, string name, Object target, string method, params string[] options)
        {
            GameObject g = Ui(name, parent);
            Label(g, "Name", name);
            TMP_Dropdown d = Add<TMP_Dropdown>(g);
            // Option order defines the index that reaches the handler: the first option is 0.
            foreach (string o in options) d.options.Add(new TMP_Dropdown.OptionData(o));
            // The "Value" child is the caption that shows the current choice.
            d.captionText = Text(g, "Value");
            if (target != null) Engine.AddPersistentListener(d.onValueChanged, target, method);
            return d;
        }

        // A dropdown whose handler takes the dropdown itself.
        static TMP_Dropdown DropdownSelf(GameObject parent, string name, Object target, string method, params string[] options)
        {
            // Passing null target and method skips Dropdown's own binding, so the only listener is
            // the one below, which passes the dropdown itself.
            TMP_Dropdown d = Dropdown(parent, name, null, null, options);
            Engine.AddPersistentListener(d.onValueChanged, target, method, d);
            return d;
        }

        static Toggle Toggle(GameObject parent, string name, Object target, string method, bool on)
        {
            GameObject g = Ui(name, parent);
            Label(g, "Label", name);
            Toggle t = Add<Toggle>(g);
            // Sets the starting state without raising onValueChanged, so building the panel does
            // not fire the handler.
            t.SetIsOnWithoutNotify(on);
            if (target != null) Engine.AddPersistentListener(t.onValueChanged, target, method);
            return t;
        }

        static Slider Slider(GameObject parent, string name, Object target, string method, float min, float max)
        {
            GameObject g = Ui(name, parent);
            Label(g, "Label", name);
            Slider s = Add<Slider>(g);
            s.minValue = min;
            // Both bounds are set before the listener is bound. The volume sliders use a lower
            // bound of 0.0001, so they never reach exactly zero.
            s.maxValue = max;
            if (target != null) Engine.AddPersistentListener(s.onValueChanged, target, method);
            return s;
        }

        // ---- in-game HUD ----

        static StatsGUI BuildStats(GameObject ingame)
        {
            GameObject g = Ui("Stats", ingame);
            StatsGUI stats = Add<StatsGUI>(g);
            // The delayed callback calls UpdateStats with true, so the stats panel refreshes
            // itself without being called from here.
            DelayUpdateCallback delay = Add<DelayUpdateCallback>(g);
            Engine.AddPersistentListener(delay.callback, stats, "UpdateStats", true);
            foreach (string stat in new[] { "Gold", "Mood", "Food", "People", "Army", "Stone", "Wood" })
            {
                // Each stat gets a holder object named after it and a "Value" text, stored in a
                // field built from the lowercased name. For example, "People" is stored in
                // m_peopleText.
                Set(stats, "m_" + stat.ToLowerInvariant() + "Text", Text(Ui(stat, g), "Value"));
            }
            // Must run after the loop, because StatBreakdowns finds the stat holders by name under
            // g.
            StatBreakdowns(g);
            Set(stats, "m_dayText", Text(g, "Day"));
            return stats;
        }

        // Hovered, a stat of the top bar (and the goods, which have no count there) shows its breakdown.
        static void StatBreakdowns(GameObject stats)
        {
            // Goods has no count in the loop above, so its holder is created here so the lookup
            // below can find it.
            Ui("Goods", stats);
            // The names and types arrays are paired by index and must stay the same length and in
            // the same order.
            string[] names = { "Gold", "Mood", "Food", "People", "Army", "Stone", "Wood", "Goods" };
            InfoWindowType[] types = { InfoWindowType.STAT_GOLD_INFO, InfoWindowType.STAT_MOOD_INFO, InfoWindowType.STAT_FOOD_INFO, InfoWindowType.STAT_PEOPLE_INFO,
                InfoWindowType.STAT_ARMY_INFO, InfoWindowType.STAT_STONE_INFO, InfoWindowType.STAT_WOOD_INFO, InfoWindowType.STAT_SPEC_INFO };
            for (int i = 0; i < names.Length; i++)
            {
                // Find only returns direct children named exactly as listed, so each name must
                // match a holder created under the stats object.
                GameObject stat = stats.transform.Find(names[i]).gameObject;
                // Only Gold, at index 0, gets the gold-specific element; every other stat gets the
                // plain one.
                StatElemetGUI element = i == 0 ? Add<StatGoldElementGUI>(stat) : Add<StatElemetGUI>(stat);
                Set(element, "m_statType", types[i], "m_shadow", Img(stat, "Shadow").gameObject);
            }
        }

        static DayNightGUI BuildDayNight(GameObject ingame)
        {
            GameObject g = Ui("Day night", ingame);
            GameObject warning = Ui("Attack warning", g);
            Label(warning, "Text", "Enemies are coming!");
            // The Animator is fed a controller built in code; the DayNightGUI that receives it
            // switches the panel's state.
            Animator anim = Add<Animator>(g);
            anim.runtimeAnimatorController = DayNightClips();
            DayNightGUI dayNight = Add<DayNightGUI>(g, "m_dayIcon", Img(g, "Day icon"), "m_phasePrc", Img(g, "Phase"),
                "m_sunAndMoon", s_sunAndMoon, "m_timerGO", warning, "m_anim", anim, "m_timer", Text(g, "Time"));
            // Bound after DayNightGUI exists, because the button needs it as its target.
            Btn(warning, "Go to attack", dayNight, "GoToAttackCell");
            return dayNight;
        }

        // The panel's states by its "state" parameter, their clips looping: the day clip ends by letting the phase bar fill
        // and showing the warning with the attack direction, the night clips hide them as they start.
        static RuntimeAnimatorController DayNightClips()
        {
            // Both events fire at time 1, the end of the one-second clip; the second passes 1 as
            // its int parameter, while the night clips send ShowTimer with the default 0 at their
            // start.
            AnimationClip day = new AnimationClip { name = "day", length = 1f, isLooping = true, events = new[] { new AnimationEvent { time = 1f, functionName = "EnablePrcUpdate" },
                new AnimationEvent { time = 1f, functionName = "ShowTimer", intParameter = 1 } } };
            AnimationClip permaNight = new AnimationClip { name = "perma night", length = 1f, isLooping = true, events = new[] { new AnimationEvent { functionName = "ShowTimer" } } };
            AnimationClip night = new AnimationClip { name = "night", length = 1f, isLooping = true, events = new[] { new AnimationEvent { functionName = "ShowTimer" } } };
            // Each state's value is what the "state" parameter must equal to select it: 0 is Day,
            // 1 is Perma night and 2 is Night.
            return new RuntimeAnimatorController { animationClips = new[] { day, permaNight, night }, states = new[] {
                new RuntimeAnimatorController.State { name = "Day", clip = day, parameter = "state", value = 0 },
                new RuntimeAnimatorController.State { name = "Perma night", clip = permaNight, parameter = "state", value = 1 },
                new RuntimeAnimatorController.State { name = "Night", clip = night, parameter = "state", value = 2 } } };
        }

        static TutorialGUI BuildTutorial(GameObject canvas)
        {
            GameObject g = Ui("Tutorial", canvas);
            TutorialGUI tutorial = Add<TutorialGUI>(g);
            // The dialogue starts hidden, as do its three adviser portraits; TutorialGUI turns
            // them on.
            GameObject dialogue = Ui("Dialogue", g, false);
            Set(tutorial, "m_dialogue", dialogue,
                "m_generalAdviser", Ui("General adviser", dialogue, false), "m_combatAdviser", Ui("Combat adviser", dialogue, false),
                "m_magicAdviser", Ui("Magic adviser", dialogue, false),
                "m_dilogueCaption", Text(dialogue, "Caption"), "m_dilogueMsg", Text(dialogue, "Message"),
                "m_nextTutorialStepButton", Btn(dialogue, "Next", tutorial, "StepTutorialStage"),
                "m_skipTutorialButton", Btn(g, "Skip tutorial", tutorial, "SkipTutorial"));
            return tutorial;
        }

        // The developer panel; its HUD button shows only while the Developer features setting is on.
        static GameObject BuildDebugSettings(GameObject canvas, GameObject ingame, MainGUI mainGUI)
        {
            // The panel starts inactive; the debug-menu button on the HUD asks MainGUI to show or
            // hide it.
            GameObject g = Ui("Debug settings", canvas, false);
            GameDebugSettingsGUI d = Add<GameDebugSettingsGUI>(g);
            // The custom sun angle controls are grouped under their own inactive object, so the
            // toggle above can show them as one group.
            GameObject sunMoon = Ui("Sun and moon", g, false);
            // Every toggle starts off, and both sliders range from 0 to 1.
            Set(d, "m_freeBuilding", Toggle(g, "Free building", d, "TogleFreeBuilding", false),
                "m_instabuild", Toggle(g, "Insta-build", d, "ToggleInstabuild", false),
                "m_enemyControll", Toggle(g, "Control enemies", d, "ToggleControllEnemyUnits", false),
                "m_autoStartNight", Toggle(g, "Auto day and night", d, "TogleAutoStartNight", false),
                "m_showCaptureArea", Toggle(g, "Show capture area", d, "TogleShowCaptureArea", false),
                "m_disableInputAndGUI", Toggle(g, "Hide HUD and input", d, "TogleDisableInputAndGUI", false),
                "m_phaseTimeSlider", Slider(g, "Phase time", d, "OnPhaseSliderValueChanged", 0f, 1f),
                "m_sunMoonToggle", Toggle(g, "Custom sun angle", d, "TogleSunMoonCustomAngle", false),
                "m_sunMoonSettings", sunMoon, "m_sunMoonSlider", Slider(sunMoon, "Sun angle", d, "OnSunMoonSliderValueChanged", 0f, 1f),
                "m_sunMoonCustonAngleTitleText", Text(sunMoon, "Title"));
            Btn(g, "Close", d, "Close");
            // DevFeatureGUI is added to the button, not the panel, so only the HUD entry depends
            // on the setting.
            Add<DevFeatureGUI>(Btn(ingame, "Debug menu", mainGUI, "ShowHideDebugGameSettings"));
            // The enemy panel is built here, so it is created together with the other developer
            // tools.
            Set(mainGUI, "m_createEnemyGUI", BuildCreateEnemy(ingame));
            // The ragdoll the Insert key drops, and where its push comes from.
            Set(s_game, "m_testRagdoll", s_ragdollPrefab, "m_ragdollDamagePosition", Go("Ragdoll damage position", s_game.gameObject, new Vector3(120f, 7f, 118f)).transform);
            return g;
        }

        // The developer's enemy panel: a count per enemy type spawned around a point at an angle and distance, or an army of lines.
        static CreateEnemyGUI BuildCreateEnemy(GameObject ingame)
        {
            GameObject g = Ui("Create enemy", ingame);
            CreateEnemyGUI gui = Add<CreateEnemyGUI>(g);
            // The button that opens the enemy window is also gated by DevFeatureGUI.
            Add<DevFeatureGUI>(Btn(g, "Enemies", gui, "Show"));
            GameObject window = Ui("Window", g);
            Btn(window, "Random", gui, "ShowRandom");
            Btn(window, "Lines", gui, "ShowLines");
            GameObject random = Ui("Random", window);
            // One row per enemy prefab, in the list's order. Each prefab must carry an Agent
            // component, because its agentType is read here.
            foreach (GameObject enemy in s_enemyPrefabs)
            {
                GameObject row = Ui(enemy.name, random);
                Label(row, "Name", enemy.name);
                Add<DebugAgentTypeGUI>(row, "agentType", enemy.GetComponent<Agent>().agentType);
                // The count field has no listener; CreateEnemyGUI reads it when Create is pressed.
                Add<InputField>(Ui("Count", row));
            }
            GameObject lines = Ui("Lines", window);
            GameObject list = Ui("List", lines);
            // The template is built inside the list it will be copied into, and CreateEnemyGUI
            // receives it as m_lineTemplate.
            GameObject template = EnemyLineTemplate(list);
            Btn(lines, "Add line", gui, "AddLine");
            GameObject allDanger = Ui("All danger", lines);
            UnityEngine.UI.Text allDangerText = Add<UnityEngine.UI.Text>(Ui("Text", allDanger));
            // The input field's edits are written straight into the sibling Text through its text
            // setter, so the field's value is mirrored there.
            Engine.AddPersistentListener(Add<InputField>(allDanger).onValueChanged, allDangerText, "set_text");
            Slider distance = Slider(window, "Spawn distance", gui, "OnSpawnDistanceSliderChanged", 0f, 1f);
            Slider angle = Slider(window, "Spawn angle", gui, "OnSpawnAngleSliderChanged", 0f, 1f);
            Set(gui, "m_window", window, "m_random", random, "m_lines", lines, "m_linesContaner", list, "m_lineTemplate", template,
                "m_allDangerText", allDangerText, "m_spawnDistanceSlider", distance, "m_spawnAngleSlider", angle,
                "m_spawnRadiusText", Add<UnityEngine.UI.Text>(Ui("Value", distance.gameObject)), "m_spawnAngleText", Add<UnityEngine.UI.Text>(Ui("Value", angle.gameObject)));
            Btn(window, "Create", gui, "Create");
            Btn(window, "Kill all enemies", gui, "KillAllEnemies");
            Btn(window, "Kill all workers", gui, "KillAllWorkers");
            return gui;
        }

        // A line of the custom army: its main type, danger and distance to the line before, and a second row for a siege machine's escort.
        static GameObject EnemyLineTemplate(GameObject list)
        {
            GameObject g = Ui("Line", list);
            CreateEnemyLineGUI line = Add<CreateEnemyLineGUI>(g);
            GameObject main = Ui("Main", g);
            ((RectTransform)main.transform).sizeDelta = new Vector2(400f, 30f);
            GameObject add = Ui("Escort", g);
            // The main row offers all nine types, including siege machines, while the escort row
            // offers only the four foot types; each handler receives the chosen option's index in
            // these lists.
            Set(line, "m_addLine", add, "m_danger", Add<InputField>(Ui("Danger", main)), "m_distToPrevLine", Add<InputField>(Ui("Distance", main)),
                "m_mainDropdown", LineDropdown(main, line, "MainAgentChanged", "Axeman", "Shield axeman", "Enemy archer", "Enemy two-handed knight", "Troll", "Ram", "Catapult", "Ladder", "Siege tower"),
                "m_addDropdown", LineDropdown(add, line, "AddAgentChanged", "Axeman", "Shield axeman", "Enemy archer", "Enemy two-handed knight"),
                "m_mainLineIndex", Add<UnityEngine.UI.Text>(Ui("Index", main)), "m_addLineIndex", Add<UnityEngine.UI.Text>(Ui("Index", add)));
            Btn(main, "Delete", line, "Delete");
            return g;
        }

        static UnityEngine.UI.Dropdown LineDropdown(GameObject parent, CreateEnemyLineGUI line, string method, params string[] options)
        {
            // These use the legacy UI dropdown, not the TextMeshPro one, so the line uses the same
            // widget type for both rows.
            UnityEngine.UI.Dropdown d = Add<UnityEngine.UI.Dropdown>(Ui("Type", parent));
            foreach (string o in options) d.options.Add(new UnityEngine.UI.Dropdown.OptionData(o));
            Engine.AddPersistentListener(d.onValueChanged, line, method);
            return d;
        }

        // The developer's camera panel: two presets of the camera's speeds with their fields, and the camera's effect toggles.
        static GameObject BuildCameraSettings(GameObject canvas, GameObject ingame, MainGUI mainGUI)
        {
            GameObject g = Ui("Camera settings", canvas, false);
            // The target is the child named "Target" under the camera holder, so that child must
            // exist when this runs.
            CameraSettingsGUI gui = Add<CameraSettingsGUI>(g, "m_cameraHolder", s_cameraHolder.GetComponent<CameraHolder>(),
                "m_cameraTarget", s_cameraHolder.transform.Find("Target"));
            foreach (string preset in new[] { "Preset 1", "Preset 2" })
            {
                // The preset buttons are built without a target, then bound so OnButtonPress
                // receives the pressed button itself.
                Button button = Btn(g, preset, null, null).GetComponent<Button>();
                Engine.AddPersistentListener(button.onClick, gui, "OnButtonPress", button);
                ((List<Button>)Get(gui, "m_settingsButtons")).Add(button);
            }
            Set(gui, "m_moveSpeed", CameraField(g, "Move speed", gui, "UpdateMoveSpeed"), "m_rotationSpeed", CameraField(g, "Rotation speed", gui, "UpdateRotationSpeed"),
                "m_targetYPosition", CameraField(g, "Target height", gui, "UpdateCameraTargetY"), "m_zScrollStep", CameraField(g, "Zoom step", gui, "UpdateZScrollStep"),
                "m_zScrollSpeed", CameraField(g, "Zoom speed", gui, "UpdateZScrollSpeed"));
            // The effect toggles call MyCamera directly and are not stored. Their starting states
            // have everything on except Scanner.
            MyCamera cam = s_camera.GetComponent<MyCamera>();
            Toggle(g, "SSAO", cam, "TogleSSAO", true);
            Toggle(g, "Bloom", cam, "TogleBloom", true);
            Toggle(g, "Scanner", cam, "TogleScaner", false);
            Toggle(g, "Outline", cam, "TogleOutline", true);
            Toggle(g, "Antialiasing", cam, "TogleAntialiasing", true);
            Toggle(g, "Fog", cam, "TogleFog", true);
            Btn(g, "Close", mainGUI, "ShowHideCameraSettings");
            // The HUD button that opens this panel is hidden unless developer features are on,
            // while the panel's Close button is not gated.
            Add<DevFeatureGUI>(Btn(ingame, "Camera menu", mainGUI, "ShowHideCameraSettings"));
            return g;
        }

        static TMP_InputField CameraField(GameObject panel, string name, CameraSettingsGUI gui, string method)
        {
            GameObject g = Ui(name, panel);
            Label(g, "Label", name);
            TMP_InputField field = Add<TMP_InputField>(g);
            // The value is applied on end edit, so typing does not update the camera until the
            // field loses focus or is submitted.
            Engine.AddPersistentListener(field.onEndEdit, gui, method);
            return field;
        }

        static LoadingGUI BuildLoading(GameObject canvas)
        {
            GameObject g = Ui("Loading", canvas);
            Label(g, "Text", "Loading...");
            // LoadingScreenRandomImage gets a list holding one sprite, so it picks from that
            // single entry.
            LoadingScreenRandomImage image = Add<LoadingScreenRandomImage>(g, "m_image", Img(g, "Image"), "m_sprites", List(Sprite("Loading screen")));
            return Add<LoadingGUI>(g, "m_loadingScreenRandomImage", image);
        }

        static void BuildHud(GameObject ingame)
        {
            // The buildings panel is built before the HP bars, info window and the rest, so it
            // sits earlier among the HUD's children.
            BuildBuildingsGUI(ingame);
            Add<HpBarsGUI>(Ui("HP bars", ingame), "m_barPref", HpBarPrefab());
            Add<InfoWindow>(Ui("Info window", ingame), "m_windows", InfoWindows());
            GameObject workers = Ui("Workers", ingame);
            GameObject workersHolder = Ui("Workers list", workers);
            // The toggle button is created unbound, because WorkersGUI does not exist yet; it is
            // bound two lines below.
            Btn(workers, "Workers", null, null);
            Add<WorkersGUI>(workers, "m_holder", workersHolder, "m_contaner", Ui("Content", workersHolder).transform,
                "m_filter", Add<UnityEngine.UI.Dropdown>(Ui("Filter", workersHolder)), "m_guiElementPref", WorkersElementPrefab());
            // Find("Workers") returns the button child, because Btn names it after its text.
            // Renaming that text would break this lookup.
            Engine.AddPersistentListener(workers.transform.Find("Workers").GetComponent<Button>().onClick, workers.GetComponent<WorkersGUI>(), "ChangeVisability");
            GameObject quests = Ui("Quests", ingame);
            Add<QuestsGUI>(quests, "m_questsList", Ui("List", quests).transform, "m_caption", Label(quests, "Caption", "Quests"),
                "m_questInfoGUI_prefab", QuestPrefab());
            GameObject notifications = Ui("Notifications", ingame);
            // The notifications panel uses its own transform as the container that its icons go
            // into.
            Add<NotificationsGUI>(notifications, "m_contaner", notifications.transform, "m_notificationPrefs", NotificationPrefabs());
            GameObject magic = Ui("Magic", ingame);
            Add<MagicGUI>(magic, "m_summonSpell", SummonSpell(magic));
            BuildArmyButtons(ingame);
            GameObject speed = Ui("Game speed", ingame);
            SlowMoGUI slowMo = Add<SlowMoGUI>(speed);
            // Both speed buttons use SlowMoGUI as their target and are also stored as Button
            // fields, so SlowMoGUI can reach them.
            Set(slowMo, "m_scale1", Btn(speed, "x1", slowMo, "Scale1").GetComponent<Button>(),
                "m_scale025", Btn(speed, "x0.25", slowMo, "Scale025").GetComponent<Button>());
        }

        // The side buttons that select every unit of a type (the TROLL slot stands for the whole army), and the idle workers' button.
        static void BuildArmyButtons(GameObject ingame)
        {
            GameObject army = Ui("Army", ingame);
            string[] names = { "Knights", "Spearmen", "Two-handed knights", "Archers", "Whole army" };
            // Paired with names by index. For example, "Archers" at index 3 selects ARCHER.
            AgentType[] types = { AgentType.KNIGHT, AgentType.SPEARMAN, AgentType.KNIGTS2H, AgentType.ARCHER, AgentType.TROLL };
            for (int i = 0; i < names.Length; i++)
            {
                GameObject g = Btn(army, names[i], null, null);
                // The localization id is looked up separately and may be null if the sheet has no
                // row for the button's text.
                SelectAllUnitsByTypeGUI all = Add<SelectAllUnitsByTypeGUI>(g, "m_agentType", types[i], "m_localizationId", SheetId(names[i]), "m_selection", Img(g, "Highlight"));
                Engine.AddPersistentListener(g.GetComponent<Button>().onClick, all, "SelectAllAgents");
            }
            // Built with no target and then bound to the FreeWorkersGUI added onto the same
            // button, so a click picks a random idle worker.
            GameObject free = Btn(ingame, "Free workers", null, null);
            FreeWorkersGUI workers = Add<FreeWorkersGUI>(free, "m_count", Text(free, "Count"), "m_selection", Img(free, "Highlight"));
            Engine.AddPersistentListener(free.GetComponent<Button>().onClick, workers, "SelectRandomWorker");
        }

        static GameObject HpBarPrefab()
        {
            GameObject g = Prefab("HP bar");
            g.AddComponent<RectTransform>();
            GameObject bar = Ui("Bar", g);
            Add<Image>(bar);
            // The bar's fill rect goes to SimpleProgressBar, while the bar object itself goes to
            // SingleHpBarGUI.
            Add<SingleHpBarGUI>(g, "m_bar", bar, "m_progressBar", Add<SimpleProgressBar>(bar, "m_bar", (RectTransform)Ui("Fill", bar).transform));
            return g;
        }

        static GameObject WorkersElementPrefab()
        {
            GameObject g = Prefab("Workers element");
            g.AddComponent<RectTransform>();
            GameObject icon = Ui("Building", g);
            // The building icon uses the "Icon" material, and its Button3D is created with render
            // on mouse over turned off.
            Img(icon, "icon").material = Mat("Icon");
            Add<WorkersGUIElement>(g, "m_buildingIcon", Add<Button3D>(icon, "renderOnMouseOver", false), "m_name", Text(g, "Name"));
            return g;
        }

        static QuestInfoGUI QuestPrefab()
        {
            GameObject g = Prefab("Quest");
            g.AddComponent<RectTransform>();
            // Each quest entry has its own Animator, which QuestInfoGUI receives.
            return Add<QuestInfoGUI>(g, "m_caption", Text(g, "Caption"), "m_reward", Text(g, "Reward"), "m_anim", Add<Animator>(g));
        }

        // One notification icon per type; the text is looked up by id when it is hovered.
        static List<GameObject> NotificationPrefabs()
        {
            List<GameObject> list = new List<GameObject>();
            // One prefab for every value of NotificationType except NONE, named after the enum
            // value.
            foreach (NotificationType type in System.Enum.GetValues(typeof(NotificationType)))
            {
                if (type == NotificationType.NONE) continue;
                GameObject g = Prefab(type.ToString());
                g.AddComponent<RectTransform>();
                // The text id is built from the type's name. For example, WORKER_ATTACKED becomes
                // notification_worker_attacked. Only the five types listed are marked as
                // self-destroyed.
                NotificationGUI notification = Add<NotificationGUI>(g, "m_count", Text(g, "Count"), "m_type", type, "m_textId", "notification_" + type.ToString().ToLowerInvariant(),
                    "m_isSelfDestroyed", type == NotificationType.WORKER_CANT_REACH_WORK_PLACE_SELF_DESTROYED || type == NotificationType.SQUAD_CANT_REACH_DESTINATION
                        || type == NotificationType.NOT_ENOUGHT_SPACE_FOR_SQUAD_ON_WALL || type == NotificationType.WORKER_ATTACKED || type == NotificationType.UNIT_ATTACKED);
                Add<Image>(g);
                // Clicking the icon calls the NotificationGUI on the same prefab.
                Engine.AddPersistentListener(Add<Button>(g).onClick, notification, "Click");
                list.Add(g);
            }
            return list;
        }

        // ---- menus ----

        static GameObject BuildMainMenu(GameObject canvas, GameObject settings, GameObject load, LoadingGUI loading)
        {
            // The menu starts inactive, and its sections switch through MainMenuGUI.
            GameObject g = Ui("Main menu", canvas, false);
            MainMenuGUI menu = Add<MainMenuGUI>(g);

            GameObject welcome = Ui("Welcome", g);
            Label(welcome, "Title", "Welcome!");
            Label(welcome, "Text", "Build a town by day, defend it by night.");
            // The welcome panel is active when the menu first shows, and Continue hides it.
            Btn(welcome, "Continue", menu, "HideWelcome");

            GameObject panel = Ui("Menu", g);
            GameObject buttons = Ui("Buttons", panel);
            Btn(buttons, "New game", menu, "ShowGameSettings");
            Btn(buttons, "Load game", menu, "ShowLoadGUI");
            Btn(buttons, "Settings", menu, "ShowSettings");
            Btn(buttons, "About", menu, "ShowAbout");
            Btn(buttons, "Wishlist", menu, "AddToWishlist");
            Btn(buttons, "Exit", menu, "ExitGame");
            // The version text is created empty and filled by GameVersionGUI at runtime.
            GameObject version = Label(panel, "Game version", "");
            Add<GameVersionGUI>(version, "m_text", version.GetComponent<TMP_Text>());

            GameObject about = Ui("About", g, false);
            Label(about, "Text", "A city builder with night siege defence.");
            Btn(about, "Back", menu, "ShowMenu");

            GameObject newGame = Ui("New game settings", g, false);
            // The new-game panel gets a reference to MainMenuGUI, while its Back button calls the
            // panel's own Hide rather than the menu.
            NewGameSettingsGUI gs = Add<NewGameSettingsGUI>(newGame, "m_mainMenuGUI", menu);
            Set(gs,
                "m_gameDuration", Dropdown(newGame, "Game duration", gs, "UpdateGameDuration", "10 days", "15 days", "20 days", "25 days", "30 days", "Unlimited"),
                "m_mapType", Dropdown(newGame, "Map type", gs, "UpdateMapType", "Castle on a small hill", "Castle on a big hill", "Flatland", "Small hills", "Big hills", "Fractal", "Random"),
                "m_combatDifficulty", Dropdown(newGame, "Combat difficulty", gs, "UpdateCombatDifficulty", "Happy sheep", "Villager", "Recruit", "Knight", "Veteran", "Hero", "King", "Divinity"),
                "m_resourcesAmmount", Dropdown(newGame, "Resources", gs, "UpdateResourcesAmmount", "Sparse", "Standard", "Abundant"),
                "m_neutralsSetting", Dropdown(newGame, "Neutrals", gs, "UpdateNeutralsAmmount", "None", "Standard", "A lot"),
                "m_ironWill", Toggle(newGame, "Iron will", gs, "UpdateIronWill", false),
                "m_tutorial", Toggle(newGame, "Tutorial", gs, "UpdateTutorial", true));
            Btn(newGame, "Start", menu, "StartGame");
            Btn(newGame, "Back", gs, "Hide");

            // Every section MainMenuGUI switches between is handed over here, including the shared
            // settings, load and loading panels.
            Set(menu, "m_settingsGUI", settings, "m_loadGUI", load, "m_loadingGUI", loading, "m_about", about, "m_menu", panel,
                "m_welcome", welcome, "m_gameSettings", newGame, "m_menuAllButtons", buttons);
            return g;
        }

        static GameObject BuildSettings(GameObject canvas)
        {
            GameObject g = Ui("Settings", canvas, false);
            // The mixer is created here in code and given to SettingsGUI as its master mixer.
            SettingsGUI s = Add<SettingsGUI>(g, "m_masterMixer", new AudioMixer());
            Btn(g, "General", s, "ShowGeneralSettings");
            Btn(g, "Graphics", s, "ShowGraphicsSettings");
            Btn(g, "Sound", s, "ShowSoundSettings");
            Btn(g, "Keys", s, "ShowKeyBindingsSettings");
            // The Keys page is built first, so it comes before the General, Graphics and Sound
            // pages among the settings' children.
            BuildKeysPage(g);
            GameObject general = SettingsPage(g, "General settings", SettingsGUIElementType.GENERAL);
            GameObject graphics = SettingsPage(g, "Graphics settings", SettingsGUIElementType.GRAPHICS);
            GameObject sound = SettingsPage(g, "Sound settings", SettingsGUIElementType.SOUND);
            Set(s, "m_musicSlider", Slider(sound, "Music volume", s, "SetMusicVolume", 0.0001f, 1f),
                "m_sfxSlider", Slider(sound, "Sound volume", s, "SetSFXVolume", 0.0001f, 1f),
                "m_selectLanguage", DropdownSelf(general, "Language", s, "SetLanguage", "EN", "ES"),
                "m_showDamagedHP", Toggle(general, "Show damaged units health", s, "ToggleDamagedHP", false),
                "m_devCheats", Toggle(general, "Developer features", s, "ToggleDevFeatures", false),
                "m_resolutions", DropdownSelf(graphics, "Resolution", s, "SetResolution"),
                "m_graphicsQuality", DropdownSelf(graphics, "Graphics quality", s, "SetGraphicsSetting", "Very low", "Low", "Medium", "High", "Very high", "Ultra"),
                "m_grassQuality", DropdownSelf(graphics, "Grass quality", s, "SetGrassSetting", "Off", "Low", "High"));
            // The fullscreen toggle starts on and is not stored in any field.
            Toggle(graphics, "Fullscreen", s, "ToggleFullscreen", true);
            Btn(g, "Back", s, "HideMenu");
            return g;
        }

        // The Keys page: a row per action, its name and a button that waits for the next key pressed and binds it.
        static void BuildKeysPage(GameObject settings)
        {
            GameObject g = SettingsPage(settings, "Keys settings", SettingsGUIElementType.KEY_BINDINGS);
            Add<KeyBindingsGUI>(g);
            string[] names = { "Camera forward", "Camera back", "Camera right", "Camera left", "Rotate building right", "Rotate building left",
                "Turn camera left", "Turn camera right", "Show or hide the interface" };
            // Every value of InputAction gets a row, and names[(int)action] gives its label. The
            // enum's values must therefore run from 0 up to at most 8, in the same order as the
            // names.
            foreach (InputAction action in System.Enum.GetValues(typeof(InputAction)))
            {
                GameObject row = Ui(action.ToString(), g);
                Label(row, "Name", names[(int)action]);
                KeyBindingElementGUI element = Add<KeyBindingElementGUI>(row, "m_actionType", action);
                // The key button's own "Label" child is handed over, so KeyBindingElementGUI can
                // rewrite the shown key once a new one is bound.
                Set(element, "m_buttonText", Btn(row, "Key", element, "OnClick").transform.Find("Label").GetComponent<TMP_Text>());
            }
        }

        static GameObject SettingsPage(GameObject settings, string name, SettingsGUIElementType type)
        {
            GameObject g = Ui(name, settings);
            // The page is tagged with its type, which is how each settings page is told apart.
            Add<SettingsGUIElement>(g, "m_type", type);
            return g;
        }

        static GameObject BuildLoad(GameObject canvas)
        {
            GameObject g = Ui("Load", canvas, false);
            // The load list is built in load mode; the save panel builds its own list in save
            // mode.
            LoadGUI load = Add<LoadGUI>(g, "m_saveList", SaveList(g, SaveItemMode.LOAD_LEVEL));
            GameObject info = Ui("Game settings info", g);
            // The info panel gets one text per game setting.
            Set(load, "m_gameSettingsInfoGUI", Add<GameSettingsInfoGUI>(info, "m_caption", Text(info, "Caption"), "m_day", Text(info, "Day"),
                "m_gameDuration", Text(info, "Game duration"), "m_mapType", Text(info, "Map type"), "m_combatDifficulty", Text(info, "Combat difficulty"),
                "m_resourcesAmmount", Text(info, "Resources"), "m_neutrals", Text(info, "Neutrals")));
            Btn(g, "Load", load, "LoadSave");
            Btn(g, "Delete", load, "DeleteSave");
            Btn(g, "Close", load, "Close");
            return g;
        }

        static GameObject BuildSave(GameObject canvas)
        {
            GameObject g = Ui("Save", canvas, false);
            SaveGUI save = Add<SaveGUI>(g, "m_saveList", SaveList(g, SaveItemMode.SAVE_LEVEL));
            GameObject name = Ui("Save name", g);
            TMP_InputField input = Add<TMP_InputField>(name);
            // The overwrite confirmation starts hidden. Save goes through SaveGameWithWarning, and
            // only the confirmation's Yes calls SaveGame directly.
            GameObject overrideSave = Ui("Override save", g, false);
            Set(save, "inputField", input, "m_overrideSave", overrideSave, "m_overrideMsg", Text(overrideSave, "Text"));
            Btn(overrideSave, "Yes", save, "SaveGame");
            Btn(overrideSave, "No", save, "HideSaveOverride");
            Btn(g, "Save", save, "SaveGameWithWarning");
            Btn(g, "Close", save, "Close");
            return g;
        }

        static SavesList SaveList(GameObject parent, SaveItemMode mode)
        {
            GameObject g = Ui("Saves", parent);
            GameObject list = Ui("List", g);
            // The list's vertical layout group is handed over along with the list, and the mode
            // decides whether the items are used to load or to save.
            return Add<SavesList>(g, "m_saveItemTemplate", SaveItemTemplate(), "m_saveList", (RectTransform)list.transform,
                "m_VLG", Add<VerticalLayoutGroup>(list), "m_mode", mode);
        }

        static GameObject BuildPause(GameObject canvas, MainGUI mainGUI, GameObject save, GameObject load, LoadingGUI loading)
        {
            GameObject g = Ui("Pause", canvas, false);
            // The pause menu receives the same save and load panels that BuildGUI gave to MainGUI.
            PauseGUI pause = Add<PauseGUI>(g, "m_saveGUI", save, "m_loadGUI", load);
            Btn(g, "Return", pause, "ReturnToGame");
            // SaveGameButton is added onto the save button itself.
            Add<SaveGameButton>(Btn(g, "Save game", pause, "ShowSaveGame"));
            Btn(g, "Load game", pause, "ShowLoadGame");
            Btn(g, "Settings", mainGUI, "ShowHideSettings");
            GameObject restart = Btn(g, "Restart", null, null);
            PauseGUIRestartButton restartButton = Add<PauseGUIRestartButton>(restart, "m_loadingGUI", loading);
            // The restart button is bound to the component on itself, which holds the shared
            // loading screen.
            Engine.AddPersistentListener(restart.GetComponent<Button>().onClick, restartButton, "RestartGame");
            // Main menu and Exit both show the no-save confirmation first. Its Yes calls
            // ConfirmNoSave and its No hides the message.
            Btn(g, "Main menu", pause, "ShowNoSaveMsgMainMenu");
            Btn(g, "Exit", pause, "ShowNoSaveMsgExitGame");
            GameObject noSave = Ui("No save message", g, false);
            // The message text's LocalizedText is given only the build type here; the text itself
            // starts empty.
            Set(pause, "m_noSaveMsg", noSave, "m_noSaveMsgTxt", Add<LocalizedText>(Label(noSave, "Text", ""), "m_buildType", global::BuildSettings.buildType));
            Btn(noSave, "Yes", pause, "ConfirmNoSave");
            Btn(noSave, "No", pause, "HideNoSaveMsg");
            return g;
        }
    }
}
