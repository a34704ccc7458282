/*
 * Builds the in-game selection panels and the tooltip windows entirely from code. Each builder
 * makes a UI object tree, adds the panel's component, fills its serialized fields by name through
 * Set and Add, and wires clicks and pointer events to methods named by string through
 * Engine.AddPersistentListener. BuildInfoGUIs hands the four selection panels to mainGUI and the
 * wall price label to s_map; InfoWindows returns the tooltip list for its caller. Field and method
 * names are plain strings, so renaming a member of a panel class means changing the matching
 * string here. BuildingInfo reads s_siegeKits through SiegePanel, so the military assets must be
 * built first.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    // The panels shown for the selection: a cell (capture), a building (workers, recruits, taxes, level up,
    // repair, disassembly), one unit or several.
    public static partial class GameScene
    {
        /// <summary>
        /// Runs once per scene build. It reads s_map and s_rotationIndicator, so both must already
        /// exist when it is called.
        /// </summary>
        static void BuildInfoGUIs(GameObject ingame, MainGUI mainGUI)
        {
            GameObject wallPrice = Ui("Wall price", ingame, false);
            // The price label and the rotation indicator both go to the map, which uses them while
            // a wall is being placed.
            Set(s_map, "m_wallPriceGUI", Add<WallPriceGUI>(wallPrice, "m_text", Text(wallPrice, "Price")), "m_rotationIndicator", s_rotationIndicator);
            // Set takes alternating field names and values, so every name must be followed by its
            // own panel; a shifted pair would put a panel into the wrong field.
            Set(mainGUI, "m_mapCellInfoGUI", CellInfo(ingame), "m_buildingInfoGUI", BuildingInfo(ingame),
                "m_unitInfoGUI", UnitInfo(ingame), "m_multiplyUnitsInfoGUI", UnitsInfo(ingame));
        }

        // Text the panel localizes itself (LocalizedText acts only for the store builds).
        static TMP_Text Localized(GameObject parent, string name, string id)
        {
            // The label starts with empty text, and LocalizedText fills it from the id.
            GameObject g = Label(parent, name, "");
            Add<LocalizedText>(g, "m_id", id, "m_buildType", global::BuildSettings.buildType);
            // This relies on Label putting the TMP_Text on g itself. If Label put it on a child
            // instead, GetComponent would return null and the callers that cast or store it would
            // get null.
            return g.GetComponent<TMP_Text>();
        }

        static SimpleProgressBar Bar(GameObject parent, string name)
        {
            GameObject g = Ui(name, parent);
            // The child's RectTransform is the part the bar resizes, so the bar needs no other
            // object.
            return Add<SimpleProgressBar>(g, "m_bar", (RectTransform)Ui("Fill", g).transform);
        }

        static LevelGUI LevelPanel(GameObject parent)
        {
            GameObject g = Ui("Level", parent);
            // The cell panel and the unit panel use the same level panel layout, so a change here
            // shows in both.
            return Add<LevelGUI>(g, "m_bar", Bar(g, "Experience"), "m_lvl", Text(g, "Level"), "m_exp", Text(g, "Points"), "m_mood", Text(g, "Mood"));
        }

        static MapCellInfoGUI CellInfo(GameObject ingame)
        {
            GameObject g = Ui("Cell info", ingame, false);
            MapCellInfoGUI info = Add<MapCellInfoGUI>(g);
            // This is the template that m_resourceInfoPref receives below, next to the Resources
            // container.
            GameObject resource = Prefab("Resource info");
            // Adding a RectTransform replaces the plain Transform, so copies of the template lay
            // out like UI elements.
            resource.AddComponent<RectTransform>();
            Add<ResourceInfo>(resource, "m_text", Text(resource, "Text"));
            GameObject capture = Ui("Capture", g);
            Add<Image>(capture);
            // The capture button calls CaptureCell on this panel's own MapCellInfoGUI.
            Engine.AddPersistentListener(Add<Button>(capture).onClick, info, "CaptureCell");
            List<ResourceIcon> icons = new List<ResourceIcon>();
            // Only these four resource types get an icon template. Any other ResourceType has no
            // entry in m_iconsPref.
            foreach (ResourceType type in new[] { ResourceType.WOOD, ResourceType.STONE, ResourceType.GOLD, ResourceType.WHEAT })
            {
                GameObject icon = Prefab(type + " icon");
                icon.AddComponent<RectTransform>();
                icons.Add(Add<ResourceIcon>(icon, "m_type", type));
            }
            Set(info, "m_resourceInfoPref", resource, "m_resourceInfoContener", Ui("Resources", g), "m_buildingsInfo", Text(g, "Buildings"),
                "m_captureButton", capture.GetComponent<Button>(), "m_captureButtonText", Localized(capture, "Label", "capture"),
                "m_iconstText", Text(g, "Icons"), "m_levelGUI", LevelPanel(g), "m_blockAttackers", Localized(g, "Enemies here", "cell_block_attackers").gameObject,
                "m_iconsPref", icons, "m_resoursesIconsContaner", (RectTransform)Ui("Icons", g).transform);
            // The name must match the one given to Localized above. Find searches only direct
            // children of the panel's root, and would return null if the name differed, which
            // makes this line throw.
            info.transform.Find("Enemies here").gameObject.SetActive(false);
            return info;
        }

        static BuildingInfoGUI BuildingInfo(GameObject ingame)
        {
            GameObject g = Ui("Building info", ingame, false);
            BuildingInfoGUI info = Add<BuildingInfoGUI>(g);
            GameObject menus = Ui("Menus", g);

            GameObject workers = Ui("Workers", menus);
            WorkersCountGUI count = Add<WorkersCountGUI>(workers, "m_caption", Text(workers, "Caption"));
            // The building panel always has exactly five worker places. WorkersCountGUI receives
            // only the caption, not the places.
            for (int i = 0; i < 5; i++)
            {
                GameObject place = Ui("Worker " + (i + 1), workers);
                GameObject portrait = Ui("Icon", place);
                Img(portrait, "icon").material = Mat("Icon");
                Add<Button3D>(portrait, "renderOnMouseOver", false);
                // Each place keeps its own portrait, its empty state, its border, its progress
                // transform and its plus sign, so the places do not depend on each other.
                WorkerIconPlaceGUI icon = Add<WorkerIconPlaceGUI>(place, "m_icon", portrait, "m_empty", Ui("Empty", place),
                    "m_emptyBorder", Ui("Border", place, false), "m_progress", Ui("Progress", place).transform, "m_plusSign", Ui("Plus", place));
                // A click calls AddRemoveWorker on the clicked place's own icon component, not on
                // the panel.
                Engine.AddPersistentListener(Add<Button>(place).onClick, icon, "AddRemoveWorker");
            }
            GameObject newWorker = Ui("New worker", menus);
            // The cast assumes Localized's label is a TextMeshProUGUI; any other TMP_Text would
            // throw InvalidCastException here.
            Add<NewWorkerGUI>(newWorker, "m_text", (TextMeshProUGUI)Localized(newWorker, "Text", "new_worker"), "m_bar", Bar(newWorker, "Progress"));
            GameObject progress = Ui("Construction", menus);
            GameObject dev = Ui("Dev", progress);
            Add<DevFeatureGUI>(dev);
            // The Dev child holds a DevFeatureGUI, and the debug finish button and the percent
            // scrollbar are wired into the construction progress component.
            Add<BuidlingProgressGUI>(progress, "m_text", (TextMeshProUGUI)Localized(progress, "Text", "construction"), "m_bar", Bar(progress, "Progress"),
                "m_dbgFinishBuilding", Btn(dev, "Finish", info, "DBGFinishBuilding", null, false), "m_dbgBuildingPercent", Add<Scrollbar>(Ui("Percent", progress, false)));
            GameObject health = Ui("Health", menus);
            GameObject doors = Ui("Doors", menus, false);
            // The door template lives inside the same doors transform that m_doorsHealthList
            // points to.
            GameObject doorTemplate = Ui("Door", doors, false);
            // This is the same bar layout as Bar, built inline so that the template and its fill
            // stay inside the doors list.
            Add<SimpleProgressBar>(doorTemplate, "m_bar", (RectTransform)Ui("Fill", doorTemplate).transform);

            GameObject units = Ui("Recruit", menus, false);
            CreateUnitGUI createUnit = Add<CreateUnitGUI>(units);
            // The melee and ranged containers are handed to CreateUnitGUI as two groups. Three
            // melee types go in the first and the archer in the second.
            GameObject melee = Ui("Melee units", units);
            GameObject ranged = Ui("Ranged units", units);
            UnitButton(melee, createUnit, "Knight", AgentType.KNIGHT);
            UnitButton(melee, createUnit, "Spearman", AgentType.SPEARMAN);
            UnitButton(melee, createUnit, "Two-handed knight", AgentType.KNIGTS2H);
            UnitButton(ranged, createUnit, "Archer", AgentType.ARCHER);
            Set(createUnit, "m_meleeUnitsButtons", melee, "m_rangedUnitsButtons", ranged);

            GameObject resurrect = Ui("Resurrect", menus, false);
            GameObject resButton = Ui("Fallen unit", resurrect, false);
            Img(resButton, "icon").material = Mat("Icon");
            Add<Button3D>(resButton, "renderOnMouseOver", false);
            Add<ResUnitIcon>(resButton, "m_progressor", Ui("Progress", resButton).transform);
            // Fallen units appear as copies of the one button template, placed under the Fallen
            // holder.
            Add<ResUnitsGUI>(resurrect, "m_buttonTemplate", resButton, "m_iconsHolder", Ui("Fallen", resurrect).transform, "m_caption", Label(resurrect, "Caption", "Fallen soldiers"));

            GameObject market = Ui("Market", menus, false);
            SpecialResMarketMenu products = Add<SpecialResMarketMenu>(Ui("Products", market, false));
            MarketResourcesGUI trade = Add<MarketResourcesGUI>(market);
            // The goods slot: a click opens the list of the goods the market can trade (and "none").
            GameObject slot = Btn(market, "Goods", trade, "ProductPlaceClick");
            // The slot's border, empty mark and icon are its own children, so the panel can switch
            // between an empty slot and a chosen good.
            Set(trade, "m_goldText", Text(market, "Gold"), "m_moodText", Text(market, "Mood"), "m_productsMenu", products,
                "m_productPlaceBorder", Ui("Border", slot, false), "m_productPlaceEmpty", Ui("Empty", slot), "m_productPlaceIcon", Img(slot, "Icon", false),
                "m_info", Ui("Info", market, false), "m_noSpecResInfo", Ui("No goods", market, false));
            List<ProductMenuElement> goods = new List<ProductMenuElement>();
            // This walks every enum value, NONE included, in declaration order, so the goods list
            // matches the enum one to one.
            foreach (SpecialResourcesType type in System.Enum.GetValues(typeof(SpecialResourcesType)))
            {
                GameObject entry = Btn(products.gameObject, GoodsName(type), null, null);
                // The entry is renamed to the enum's name, while its visible label keeps the text
                // from GoodsName.
                entry.name = type.ToString();
                // NONE gets no icon, so its element's m_icon is null and its entry shows only the
                // label.
                Image icon = type == SpecialResourcesType.NONE ? null : Img(entry, "Icon");
                if (icon != null) icon.sprite = Sprite(type + " icon");
                ProductMenuElement element = Add<ProductMenuElement>(entry, "m_type", type, "m_selection", Ui("Selection", entry, false), "m_icon", icon, "m_resMenu", products);
                // Clicking an entry calls Click on its own ProductMenuElement, which knows the
                // products menu through m_resMenu.
                Engine.AddPersistentListener(entry.GetComponent<Button>().onClick, element, "Click");
                goods.Add(element);
            }
            Set(products, "m_products", goods);

            GameObject den = Ui("Wolf den", menus, false);
            Add<NeutralDenGUI>(den, "m_regularContaner", Ui("Wolves", den), "m_button3DPref", Prefab("Wolf icon"));

            GameObject siege = Ui("Siege", menus, false);
            // SiegePanel reads s_siegeKits, which BuildMilitaryAssets fills.
            SiegePanel(siege);

            GameObject treasury = Ui("Treasury", menus, false);
            TreasuryGUI taxes = Add<TreasuryGUI>(treasury);
            // Only the no-tax toggle starts on, so the group below begins with exactly one choice
            // made.
            Set(taxes, "m_none", Toggle(treasury, "No tax", taxes, "SetZeroTax", true), "m_min", Toggle(treasury, "Low tax", taxes, "SetMinTax", false),
                "m_mid", Toggle(treasury, "Medium tax", taxes, "SetMidTax", false), "m_max", Toggle(treasury, "High tax", taxes, "SetMaxTax", false),
                "m_normalColor", Color.white);
            // The shared ToggleGroup allows only one tax level to be on at a time.
            ToggleGroup taxGroup = Add<ToggleGroup>(treasury);
            // Passing true includes inactive children, so toggles that are still hidden also join
            // the group.
            foreach (Toggle t in treasury.GetComponentsInChildren<Toggle>(true)) t.group = taxGroup;
            // Each suffix builds both the field name and the method names. For example, "Mid"
            // gives m_mid, ShowMidTaxInfo and HideInfo.
            foreach (string tax in new[] { "None", "Min", "Mid", "Max" })
            {
                // Get must return the Toggle stored in that field; the cast throws if the field
                // holds anything else.
                PointerCalls(((Toggle)Get(taxes, "m_" + tax.ToLowerInvariant())).gameObject, taxes, "Show" + tax + "TaxInfo", "HideInfo");
            }

            GameObject grid = Ui("Buttons", g);
            GridButton<BuildingLvlUpButton>(grid, "Level up", "lvl_up");
            GridButton<BuildingUpgradeButton>(grid, "Upgrade", "upgrade");
            // The upgrade button is found by the name GridButton gave it, and then gets the
            // localization ids for the two wall upgrades.
            Set(grid.transform.Find("Upgrade").GetComponent<BuildingUpgradeButton>(), "m_wallFenceToWoodId", "upgrade_fence_info", "m_wallWoodToStoneId", "upgrade_wood_wall_info");
            GridButton<RepairBuildingButton>(grid, "Repair", "repair");
            GridButton<DisassembleBuildingButton>(grid, "Disassemble", "disassemble");
            // The defence and tower buttons go into the same grid after the four common ones.
            DefenceGridButtons(grid);
            TowerSiegeGridButtons(grid);

            // The components fetched here with GetComponent were added earlier in this method, so
            // this final wiring must stay after all the sections above.
            Set(info, "m_name", Localized(g, "Name", ""), "m_workersCountGUI", count, "m_newWorkerGUI", newWorker.GetComponent<NewWorkerGUI>(),
                "m_buidlingProgressGUI", progress.GetComponent<BuidlingProgressGUI>(), "m_healthVal", Text(health, "Value"), "m_healtProgressBar", Bar(health, "Bar"),
                "m_doorsHealth", doors, "m_doorsHealthList", doors.transform, "m_doorHealthTemplate", doorTemplate, "m_createUnitGUI", createUnit,
                "m_resUnitsGUI", resurrect.GetComponent<ResUnitsGUI>(), "m_marketResGUI", market.GetComponent<MarketResourcesGUI>(),
                "m_neutralDenGUI", den.GetComponent<NeutralDenGUI>(), "m_siegeGUI", siege.GetComponent<CreateSiegeGUI>(), "m_treasuryGUI", taxes,
                "m_buttonsGrid", grid, "m_menusTransform", (RectTransform)menus.transform);
            return info;
        }

        /// <summary>
        /// A recruit button carries its type's icon, selection, progress, count and price. Its
        /// click passes the UnitIconGUI to CreateUnitGUI.AddUnit.
        /// </summary>
        static void UnitButton(GameObject parent, CreateUnitGUI gui, string name, AgentType type)
        {
            GameObject g = Ui(name, parent);
            Img(g, "icon").material = Mat("Icon");
            Add<Button3D>(g, "renderOnMouseOver", false);
            // The description id comes from Id: for example, KNIGHT gives "knight_info".
            UnitIconGUI icon = Add<UnitIconGUI>(g, "m_squadType", type, "m_selection", Ui("Selection", g, false), "m_progressor", Ui("Progress", g).transform,
                "m_descriptionID", Id(type) + "_info", "countText", Text(g, "Count"), "priceText", Text(g, "Price"));
            Engine.AddPersistentListener(Add<Button>(g).onClick, gui, "AddUnit", icon);
            Label(g, "Label", name);
        }

        /// <summary>
        /// The result is the enum name in lower case; for example, SPEARMAN gives "spearman".
        /// </summary>
        static string Id(AgentType type) { return type.ToString().ToLowerInvariant(); }

        // The goods' names as the sheet's rows hold them, in the enum's order.
        static string GoodsName(SpecialResourcesType type)
        {
            // The enum's integer value is used as the index. A value of seven or more throws
            // IndexOutOfRangeException, so a new good needs a name here, in the same position.
            return new[] { "None", "Milk", "Wool", "Deer leather", "Boar leather", "Caviar", "Flour" }[(int)type];
        }

        // The scene's event trigger of a control: the pointer on it calls target's enter method with the control, off it the exit method.
        static void PointerCalls(GameObject control, Object target, string enter, string exit)
        {
            // The pointer entering the control calls target's enter method with the control as its
            // argument; leaving it calls the exit method with no argument.
            EventTrigger.Entry on = new EventTrigger.Entry { eventID = EventTriggerType.PointerEnter };
            EventTrigger.Entry off = new EventTrigger.Entry { eventID = EventTriggerType.PointerExit };
            Engine.AddPersistentListener(on.callback, target, enter, control);
            Engine.AddPersistentListener(off.callback, target, exit);
            // Both entries go on a new EventTrigger added to the control.
            Add<EventTrigger>(control).triggers.AddRange(new[] { on, off });
        }

        /// <summary>
        /// Every grid button gets the id's "_info" suffix as its localization id, and a click calls
        /// its own OnClick.
        /// </summary>
        static void GridButton<T>(GameObject grid, string name, string id) where T : BuildingInfoGridButton
        {
            // Btn is given no target and no method here; the click is wired directly to the button
            // component two lines below.
            GameObject g = Btn(grid, name, null, null);
            T button = Add<T>(g, "m_localizationId", id + "_info");
            Engine.AddPersistentListener(g.GetComponent<Button>().onClick, button, "OnClick");
        }

        /// <summary>
        /// Besides the unit panel, this also builds the unit view inside the fallen-unit tooltip,
        /// so the two share every child and dev button.
        /// </summary>
        static UnitInfoGUI UnitInfo(GameObject ingame)
        {
            GameObject g = Ui("Unit info", ingame, false);
            UnitInfoGUI info = Add<UnitInfoGUI>(g);
            GameObject icon = Ui("Portrait", g);
            Img(icon, "icon").material = Mat("Icon");
            GameObject damage = Ui("Damage", g);
            GameObject armor = Ui("Armor", g);
            // The dismiss button calls DismissWorker on this panel's own UnitInfoGUI.
            GameObject dismiss = Btn(g, "Dismiss", info, "DismissWorker");
            GameObject dev = Ui("Dev", g);
            Add<DevFeatureGUI>(dev);
            // These dev buttons call UnitInfoGUI's test methods on the selected unit.
            Btn(dev, "Die", info, "Die");
            Btn(dev, "Damage", info, "Damage");
            Btn(dev, "Resurrect", info, "Resurrect");
            Btn(dev, "+50 XP", info, "DbgAddExp");
            // The two crew buttons are built inside this Set call, so they are wired while the
            // panel's fields are being filled.
            Set(info, "m_name", Localized(g, "Name", ""), "m_healthVal", Text(g, "Health"), "m_healtProgressBar", Bar(g, "Health bar"),
                "m_icon3D", Add<Button3D>(icon, "renderOnMouseOver", false), "m_levelGUI", LevelPanel(g),
                "m_damageStatsGUI", Add<DamageStatGUI>(damage, "m_text", Text(damage, "Value")), "m_armorStatsGUI", Add<ArmorStatGUI>(armor, "m_text", Text(armor, "Value")),
                "m_dismissWorker", dismiss, "m_killSiegeAgentsButton", Btn(dev, "Kill crew", info, "KillSiegeAgents", null, false),
                "m_killOneSiegeAgentButton", Btn(dev, "Kill one of crew", info, "KillOneSiegeAgent", null, false));
            return info;
        }

        static MultiplyUnitsInfoGUI UnitsInfo(GameObject ingame)
        {
            GameObject g = Ui("Units info", ingame, false);
            GameObject item = Prefab("Units item");
            item.AddComponent<RectTransform>();
            List<MUIItem.UnitIconType> portraits = new List<MUIItem.UnitIconType>();
            // Only these five types get a portrait. A unit of any other type has no matching entry
            // in the item's icons list.
            foreach (AgentType type in new[] { AgentType.KNIGHT, AgentType.SPEARMAN, AgentType.KNIGTS2H, AgentType.ARCHER, AgentType.WORKER })
            {
                portraits.Add(New<MUIItem.UnitIconType>("sprite", Sprite(type + " portrait"), "type", type));
            }
            Add<MUIItem>(item, "selection", Img(item, "Selection"), "text", Text(item, "Count"), "icon", Img(item, "Icon"), "icons", portraits);
            GameObject list = Ui("List", g);
            // Each row item is 40 units high; this value is handed to the panel along with its
            // vertical layout.
            return Add<MultiplyUnitsInfoGUI>(g, "m_itemPrefab", item, "m_vlg", Add<VerticalLayoutGroup>(list), "m_iconContaner", list.transform, "m_itemHeight", 40f);
        }

        // ---- tooltips ----

        // The windows InfoWindow copies for a tooltip, one of each type the game shows.
        static List<BaseInfoWindow> InfoWindows()
        {
            // Each tooltip gets its InfoWindowType from Tip, and its extra parts are attached
            // right after it is made.
            GridButtonInfoWindow priced = Tip<GridButtonInfoWindow>("Button price info", InfoWindowType.MENU_BUTTON_INFO_PRICE);
            Set(priced, "m_priceGUI", Price(priced.gameObject));
            MenuButtonInfoHelpWindow keys = Tip<MenuButtonInfoHelpWindow>("Button keys info", InfoWindowType.MENU_BUTTON_INFO_HELP);
            Set(keys, "m_help", Keys(keys.gameObject));
            BuildingInfoWindow building = Tip<BuildingInfoWindow>("Building button info", InfoWindowType.BUILDING_INFO);
            Set(building, "m_name", Text(building.gameObject, "Name"), "m_priceGUI", Price(building.gameObject));
            UnitInfoWindow unit = Tip<UnitInfoWindow>("Unit button info", InfoWindowType.UNIT_INFO);
            GameObject stats = Ui("Stats", unit.gameObject);
            Set(unit, "m_name", Text(unit.gameObject, "Name"), "m_priceGUI", Price(unit.gameObject), "m_help", Keys(unit.gameObject),
                "m_stats", Add<InfoWindowStatsComponent>(stats, "m_damage", Text(stats, "Damage"), "m_armor", Text(stats, "Armor"), "m_health", Text(stats, "Health")));
            ResurrectionUnitInfoWindow fallen = Tip<ResurrectionUnitInfoWindow>("Fallen unit info", InfoWindowType.RESURRECTION_UNIT_INFO);
            // The fallen-unit tooltip holds a whole UnitInfo panel.
            Set(fallen, "m_unitInfo", UnitInfo(fallen.gameObject));
            // The plain button tooltip comes first, then the special ones and the notification
            // tooltip; the stat breakdowns are appended after them.
            List<BaseInfoWindow> windows = List(Tip<BaseInfoWindow>("Button info", InfoWindowType.MENU_BUTTON_INFO), priced, keys, building, unit, fallen,
                Tip<NotificationInfoWindow>("Notification info", InfoWindowType.NOTIFICATION_INFO));

            // Each Row call adds a line under the window's Rows container, in the order the calls
            // are made.
            StatGoldDetailsInfoWindow gold = StatTip<StatGoldDetailsInfoWindow>("Gold", InfoWindowType.STAT_GOLD_INFO);
            Set(gold, "m_total", Row(gold, "Total"), "m_income", Row(gold, "Income"), "m_army", Row(gold, "Army"), "m_siege", Row(gold, "Siege"),
                "m_limit", Row(gold, "Stock"), "m_noGoldMsg", Label(gold.gameObject, "No gold", "The treasury is empty!"));
            StatFoodDetailsInfoWindow food = StatTip<StatFoodDetailsInfoWindow>("Food", InfoWindowType.STAT_FOOD_INFO);
            Set(food, "m_total", Row(food, "Total"), "m_produced", Row(food, "Produced"), "m_eaten", Row(food, "Eaten"), "m_limit", Row(food, "Stock"),
                "m_noFoodMsg", Label(food.gameObject, "No food", "There is no food!"));
            StatStoneDetailsInfoWindow stone = StatTip<StatStoneDetailsInfoWindow>("Stone", InfoWindowType.STAT_STONE_INFO);
            Set(stone, "m_produced", Row(stone, "Produced"), "m_limit", Row(stone, "Stock"));
            StatWoodDetailsInfoWindow wood = StatTip<StatWoodDetailsInfoWindow>("Wood", InfoWindowType.STAT_WOOD_INFO);
            Set(wood, "m_produced", Row(wood, "Produced"), "m_limit", Row(wood, "Stock"));
            StatPopulationDetailsInfoWindow people = StatTip<StatPopulationDetailsInfoWindow>("People", InfoWindowType.STAT_PEOPLE_INFO);
            Set(people, "m_populationCount", Row(people, "Places"));
            StatArmyDetailsInfoWindow army = StatTip<StatArmyDetailsInfoWindow>("Army", InfoWindowType.STAT_ARMY_INFO);
            Set(army, "m_canBeResurrectedCount", Row(army, "Fallen"));
            // Only the mood and goods breakdowns pass true, marking them as windows whose rows
            // come and go.
            StatMoodDetailsInfoWindow mood = StatTip<StatMoodDetailsInfoWindow>("Mood", InfoWindowType.STAT_MOOD_INFO, true);
            Set(mood, "m_moodBuildings", Row(mood, "Buildings"), "m_moodCellAttraction", Row(mood, "Cells"), "m_moodPeople", Row(mood, "People"),
                "m_moodHungry", Row(mood, "Hungry"), "m_moodMarkets", Row(mood, "Markets"), "m_moodTax", Row(mood, "Taxes"), "m_moodNoHome", Row(mood, "Homeless"),
                "m_workerSpawnRate", Row(mood, "New villagers"));
            StatSpecResInfoWindow goods = StatTip<StatSpecResInfoWindow>("Goods", InfoWindowType.STAT_SPEC_INFO, true);
            foreach (SpecialResourcesType type in System.Enum.GetValues(typeof(SpecialResourcesType)))
            {
                // NONE is skipped, so the goods window has one row per real good.
                if (type == SpecialResourcesType.NONE) continue;
                TextMeshProUGUI value = Row(goods, type.ToString(), GoodsName(type));
                // The value text sits in Value, and Value sits in the row, so parent.parent is the
                // row itself. SpecResTypeGUI goes on the row and knows its good's type and value
                // text.
                Add<SpecResTypeGUI>(value.transform.parent.parent.gameObject, "m_type", type, "m_val", value);
            }
            // The stat windows are appended after the first seven, in this order.
            windows.AddRange(new BaseInfoWindow[] { gold, food, stone, wood, people, army, mood, goods });
            return windows;
        }

        // A tooltip window of a type with its text.
        static T Tip<T>(string name, InfoWindowType type) where T : BaseInfoWindow
        {
            GameObject g = Prefab(name);
            g.AddComponent<RectTransform>();
            // The window's body text is a child named Text, and the window's type is stored as
            // m_type.
            return Add<T>(g, "m_type", type, "m_info", Text(g, "Text"));
        }

        // A breakdown of the top bar: header, rows of values (rowsChange: rows come and go) and a description.
        static T StatTip<T>(string name, InfoWindowType type, bool rowsChange = false) where T : BaseStatDetailsInfoWindow
        {
            // For example, "Gold" gives the prefab "Gold info" with the header text "Gold".
            GameObject g = Prefab(name + " info");
            g.AddComponent<RectTransform>();
            return Add<T>(g, "m_type", type, "m_header", Text(g, "Header", name), "m_elements", (RectTransform)Ui("Rows", g).transform,
                "m_desc", Text(g, "Description"), "m_updatebleElement", rowsChange);
        }

        // A row of a breakdown: its name (shown as text, by default the name) and its value's text, whose parent's parent
        // is the row the window hides.
        static TextMeshProUGUI Row(BaseStatDetailsInfoWindow window, string name, string text = null)
        {
            // This reads the window's m_elements, so Row only works on a window that StatTip has
            // already filled.
            GameObject row = Ui(name, ((RectTransform)Get(window, "m_elements")).gameObject);
            // The second argument lets a row show a label that differs from its object name, as
            // the goods rows do with GoodsName.
            Label(row, "Name", text ?? name);
            // The returned text is the value child, two levels below the row.
            return Text(Ui("Value", row), "Text");
        }

        static BuildingPriceGUI Price(GameObject parent)
        {
            GameObject price = Ui("Price", parent);
            // The price object gets an Animator along with its BuildingPriceGUI.
            Add<Animator>(price);
            return Add<BuildingPriceGUI>(price, "m_price", Text(price, "Value"));
        }

        static InfoWindowHelpComponent Keys(GameObject parent)
        {
            GameObject keys = Ui("Keys", parent);
            // The key help text is shared by the button-keys tooltip and the unit tooltip.
            return Add<InfoWindowHelpComponent>(keys, "m_text", Text(keys, "Text"));
        }
    }
}
