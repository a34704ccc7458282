using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    // The panels shown for the selection: a cell (capture), a building (workers, recruits, taxes, level up,
    // repair, disassembly), one unit or several.
    public static partial class GameScene
    {
        static void BuildInfoGUIs(GameObject ingame, MainGUI mainGUI)
        {
            GameObject wallPrice = Ui("Wall price", ingame, false);
            Set(s_map, "m_wallPriceGUI", Add<WallPriceGUI>(wallPrice, "m_text", Text(wallPrice, "Price")), "m_rotationIndicator", s_rotationIndicator);
            Set(mainGUI, "m_mapCellInfoGUI", CellInfo(ingame), "m_buildingInfoGUI", BuildingInfo(ingame),
                "m_unitInfoGUI", UnitInfo(ingame), "m_multiplyUnitsInfoGUI", UnitsInfo(ingame));
        }

        // Text the panel localizes itself (LocalizedText acts only for the store builds).
        static TMP_Text Localized(GameObject parent, string name, string id)
        {
            GameObject g = Label(parent, name, "");
            Add<LocalizedText>(g, "m_id", id, "m_buildType", global::BuildSettings.buildType);
            return g.GetComponent<TMP_Text>();
        }

        static SimpleProgressBar Bar(GameObject parent, string name)
        {
            GameObject g = Ui(name, parent);
            return Add<SimpleProgressBar>(g, "m_bar", (RectTransform)Ui("Fill", g).transform);
        }

        static LevelGUI LevelPanel(GameObject parent)
        {
            GameObject g = Ui("Level", parent);
            return Add<LevelGUI>(g, "m_bar", Bar(g, "Experience"), "m_lvl", Text(g, "Level"), "m_exp", Text(g, "Points"), "m_mood", Text(g, "Mood"));
        }

        static MapCellInfoGUI CellInfo(GameObject ingame)
        {
            GameObject g = Ui("Cell info", ingame, false);
            MapCellInfoGUI info = Add<MapCellInfoGUI>(g);
            GameObject resource = Prefab("Resource info");
            resource.AddComponent<RectTransform>();
            Add<ResourceInfo>(resource, "m_text", Text(resource, "Text"));
            GameObject capture = Ui("Capture", g);
            Add<Image>(capture);
            Engine.AddPersistentListener(Add<Button>(capture).onClick, info, "CaptureCell");
            List<ResourceIcon> icons = new List<ResourceIcon>();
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
            for (int i = 0; i < 5; i++)
            {
                GameObject place = Ui("Worker " + (i + 1), workers);
                GameObject portrait = Ui("Icon", place);
                Img(portrait, "icon").material = Mat("Icon");
                Add<Button3D>(portrait, "renderOnMouseOver", false);
                WorkerIconPlaceGUI icon = Add<WorkerIconPlaceGUI>(place, "m_icon", portrait, "m_empty", Ui("Empty", place),
                    "m_emptyBorder", Ui("Border", place, false), "m_progress", Ui("Progress", place).transform, "m_plusSign", Ui("Plus", place));
                Engine.AddPersistentListener(Add<Button>(place).onClick, icon, "AddRemoveWorker");
            }
            GameObject newWorker = Ui("New worker", menus);
            Add<NewWorkerGUI>(newWorker, "m_text", (TextMeshProUGUI)Localized(newWorker, "Text", "new_worker"), "m_bar", Bar(newWorker, "Progress"));
            GameObject progress = Ui("Construction", menus);
            Add<BuidlingProgressGUI>(progress, "m_text", (TextMeshProUGUI)Localized(progress, "Text", "construction"), "m_bar", Bar(progress, "Progress"),
                "m_dbgFinishBuilding", Ui("Finish", progress, false), "m_dbgBuildingPercent", Add<Scrollbar>(Ui("Percent", progress, false)));
            GameObject health = Ui("Health", menus);
            GameObject doors = Ui("Doors", menus, false);
            GameObject doorTemplate = Ui("Door", doors, false);
            Add<SimpleProgressBar>(doorTemplate, "m_bar", (RectTransform)Ui("Fill", doorTemplate).transform);

            GameObject units = Ui("Recruit", menus, false);
            CreateUnitGUI createUnit = Add<CreateUnitGUI>(units);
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
            Add<ResUnitsGUI>(resurrect, "m_buttonTemplate", resButton, "m_iconsHolder", Ui("Fallen", resurrect).transform, "m_caption", Label(resurrect, "Caption", "Fallen soldiers"));

            GameObject market = Ui("Market", menus, false);
            SpecialResMarketMenu products = Add<SpecialResMarketMenu>(Ui("Products", market, false));
            MarketResourcesGUI trade = Add<MarketResourcesGUI>(market);
            // The goods slot: a click opens the list of the goods the market can trade (and "none").
            GameObject slot = Btn(market, "Goods", trade, "ProductPlaceClick");
            Set(trade, "m_goldText", Text(market, "Gold"), "m_moodText", Text(market, "Mood"), "m_productsMenu", products,
                "m_productPlaceBorder", Ui("Border", slot, false), "m_productPlaceEmpty", Ui("Empty", slot), "m_productPlaceIcon", Img(slot, "Icon", false),
                "m_info", Ui("Info", market, false), "m_noSpecResInfo", Ui("No goods", market, false));
            List<ProductMenuElement> goods = new List<ProductMenuElement>();
            foreach (SpecialResourcesType type in System.Enum.GetValues(typeof(SpecialResourcesType)))
            {
                GameObject entry = Btn(products.gameObject, type.ToString(), null, null);
                Image icon = type == SpecialResourcesType.NONE ? null : Img(entry, "Icon");
                if (icon != null) icon.sprite = Sprite(type + " icon");
                ProductMenuElement element = Add<ProductMenuElement>(entry, "m_type", type, "m_selection", Ui("Selection", entry, false), "m_icon", icon, "m_resMenu", products);
                Engine.AddPersistentListener(entry.GetComponent<Button>().onClick, element, "Click");
                goods.Add(element);
            }
            Set(products, "m_products", goods);

            GameObject den = Ui("Wolf den", menus, false);
            Add<NeutralDenGUI>(den, "m_regularContaner", Ui("Wolves", den), "m_button3DPref", Prefab("Wolf icon"));

            GameObject siege = Ui("Siege", menus, false);
            SiegePanel(siege);

            GameObject treasury = Ui("Treasury", menus, false);
            TreasuryGUI taxes = Add<TreasuryGUI>(treasury);
            Set(taxes, "m_none", Toggle(treasury, "No tax", taxes, "SetZeroTax", true), "m_min", Toggle(treasury, "Low tax", taxes, "SetMinTax", false),
                "m_mid", Toggle(treasury, "Medium tax", taxes, "SetMidTax", false), "m_max", Toggle(treasury, "High tax", taxes, "SetMaxTax", false),
                "m_normalColor", Color.white);

            GameObject grid = Ui("Buttons", g);
            GridButton<BuildingLvlUpButton>(grid, "Level up", "lvl_up");
            GridButton<BuildingUpgradeButton>(grid, "Upgrade", "upgrade");
            GridButton<RepairBuildingButton>(grid, "Repair", "repair");
            GridButton<DisassembleBuildingButton>(grid, "Disassemble", "disassemble");
            DefenceGridButtons(grid);

            Set(info, "m_name", Localized(g, "Name", ""), "m_workersCountGUI", count, "m_newWorkerGUI", newWorker.GetComponent<NewWorkerGUI>(),
                "m_buidlingProgressGUI", progress.GetComponent<BuidlingProgressGUI>(), "m_healthVal", Text(health, "Value"), "m_healtProgressBar", Bar(health, "Bar"),
                "m_doorsHealth", doors, "m_doorsHealthList", doors.transform, "m_doorHealthTemplate", doorTemplate, "m_createUnitGUI", createUnit,
                "m_resUnitsGUI", resurrect.GetComponent<ResUnitsGUI>(), "m_marketResGUI", market.GetComponent<MarketResourcesGUI>(),
                "m_neutralDenGUI", den.GetComponent<NeutralDenGUI>(), "m_siegeGUI", siege.GetComponent<CreateSiegeGUI>(), "m_treasuryGUI", taxes,
                "m_buttonsGrid", grid, "m_menusTransform", (RectTransform)menus.transform);
            return info;
        }

        static void UnitButton(GameObject parent, CreateUnitGUI gui, string name, AgentType type)
        {
            GameObject g = Ui(name, parent);
            Img(g, "icon").material = Mat("Icon");
            Add<Button3D>(g, "renderOnMouseOver", false);
            UnitIconGUI icon = Add<UnitIconGUI>(g, "m_squadType", type, "m_selection", Ui("Selection", g, false), "m_progressor", Ui("Progress", g).transform,
                "m_descriptionID", Id(type) + "_info", "countText", Text(g, "Count"), "priceText", Text(g, "Price"));
            Engine.AddPersistentListener(Add<Button>(g).onClick, gui, "AddUnit", icon);
            Label(g, "Label", name);
        }

        static string Id(AgentType type) { return type.ToString().ToLowerInvariant(); }

        static void GridButton<T>(GameObject grid, string name, string id) where T : BuildingInfoGridButton
        {
            GameObject g = Btn(grid, name, null, null);
            T button = Add<T>(g, "m_localizationId", id + "_info");
            Engine.AddPersistentListener(g.GetComponent<Button>().onClick, button, "OnClick");
        }

        static UnitInfoGUI UnitInfo(GameObject ingame)
        {
            GameObject g = Ui("Unit info", ingame, false);
            UnitInfoGUI info = Add<UnitInfoGUI>(g);
            GameObject icon = Ui("Portrait", g);
            Img(icon, "icon").material = Mat("Icon");
            GameObject damage = Ui("Damage", g);
            GameObject armor = Ui("Armor", g);
            GameObject dismiss = Btn(g, "Dismiss", null, null);
            Set(info, "m_name", Localized(g, "Name", ""), "m_healthVal", Text(g, "Health"), "m_healtProgressBar", Bar(g, "Health bar"),
                "m_icon3D", Add<Button3D>(icon, "renderOnMouseOver", false), "m_levelGUI", LevelPanel(g),
                "m_damageStatsGUI", Add<DamageStatGUI>(damage, "m_text", Text(damage, "Value")), "m_armorStatsGUI", Add<ArmorStatGUI>(armor, "m_text", Text(armor, "Value")),
                "m_dismissWorker", dismiss, "m_killSiegeAgentsButton", Ui("Destroy siege", g, false), "m_killOneSiegeAgentButton", Ui("Remove crew", g, false));
            return info;
        }

        static MultiplyUnitsInfoGUI UnitsInfo(GameObject ingame)
        {
            GameObject g = Ui("Units info", ingame, false);
            GameObject item = Prefab("Units item");
            item.AddComponent<RectTransform>();
            List<MUIItem.UnitIconType> portraits = new List<MUIItem.UnitIconType>();
            foreach (AgentType type in new[] { AgentType.KNIGHT, AgentType.SPEARMAN, AgentType.KNIGTS2H, AgentType.ARCHER, AgentType.WORKER })
            {
                portraits.Add(New<MUIItem.UnitIconType>("sprite", Sprite(type + " portrait"), "type", type));
            }
            Add<MUIItem>(item, "selection", Img(item, "Selection"), "text", Text(item, "Count"), "icon", Img(item, "Icon"), "icons", portraits);
            GameObject list = Ui("List", g);
            return Add<MultiplyUnitsInfoGUI>(g, "m_itemPrefab", item, "m_vlg", Add<VerticalLayoutGroup>(list), "m_iconContaner", list.transform, "m_itemHeight", 40f);
        }
    }
}
