/*
 * Defines every building as a BuildingDef, turns each one into a prefab with its levels,
 * components and per-type parts, and builds the build menu from the same list. BuildBuildingAssets
 * fills s_buildings through DefineBuildings, builds each prefab with BuildingPrefab and registers
 * it under "buildings/" plus its name. BuildingPrefab builds the levels from the top down so that
 * each level can point to the next one, and registers them under "buildings levels/". Level scales
 * stats and prices with the level index. BuildBuildingsGUI reads s_buildings afterwards, so
 * DefineBuildings must already have run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    // The building prefabs (Resources "buildings"), their levels (Resources "buildings levels") and the build menu.
    public static partial class GameScene
    {
        /// <summary>
        /// Settings for one building. Workers, Produces and Stores fill the optional parts after
        /// Def, and any field left unset means none: no workers, no production, no extra storage.
        /// </summary>
        sealed class BuildingDef
        {
            public BuildingType type;
            public Type component;
            public string name;
            public BuildingCategory category;
            public float sizeX, sizeZ, height;
            public float gold, wood, stone;
            public int health, people, maxWorker, attraction;
            public float mood;
            public Action<GameObject, BaseBuilding> setup;
            /// <summary>
            /// The script for the menu button. It must derive from BuildingButtonGUI, because
            /// BuildingButton casts to that type.
            /// </summary>
            public Type button = typeof(BuildingButtonGUI);
            public bool inMenu = true;
            public BuildingLevelType[] levels;
            public ResourceType produce;
            public float perWorker;
            /// <summary>
            /// Four amounts in the order gold, wood, stone, food; null when the building adds no
            /// storage.
            /// </summary>
            public float[] storage;
            public bool decoration;
        }

        /// <summary>
        /// Makes a square footprint, using size for both X and Z. The costs arrive in the order
        /// wood, stone, gold, so the castle's 100, 60, 50 means 100 wood, 60 stone and 50 gold.
        /// </summary>
        static BuildingDef Def(BuildingType type, Type component, string name, BuildingCategory category, float size, float height,
            float wood, float stone, float gold, int health, Action<GameObject, BaseBuilding> setup, params BuildingLevelType[] levels)
        {
            return new BuildingDef
            {
                type = type, component = component, name = name, category = category, sizeX = size, sizeZ = size, height = height,
                wood = wood, stone = stone, gold = gold, health = health, setup = setup, levels = levels
            };
        }

        // The resource of its cell each producer claims when placed; the special good for the markets comes from it.
        static readonly Dictionary<BuildingType, ResourceType> s_claims = new Dictionary<BuildingType, ResourceType>
        {
            { BuildingType.MINING_STONE, ResourceType.STONE }, { BuildingType.MINING_GOLD, ResourceType.GOLD }, { BuildingType.FARM, ResourceType.FARM_ANIMAL },
            { BuildingType.FARM_WHEAT, ResourceType.WHEAT }, { BuildingType.FISH_HOUSE, ResourceType.FISH }, { BuildingType.HUNTER_HUT, ResourceType.WILD_ANIMAL },
        };

        /// <summary>
        /// The order of definition is also the order of the buttons within each menu panel.
        /// </summary>
        static readonly List<BuildingDef> s_buildings = new List<BuildingDef>();
        /// <summary>
        /// Keyed by type, so a second definition of the same type would replace the first prefab.
        /// </summary>
        static readonly Dictionary<BuildingType, GameObject> s_buildingPrefabs = new Dictionary<BuildingType, GameObject>();

        /// <summary>
        /// Lower-cases the enum name, so BUILDERS_GUILD gives "builders_guild"; used for
        /// localization ids.
        /// </summary>
        static string Id(BuildingType type) { return type.ToString().ToLowerInvariant(); }

        static void BuildBuildingAssets()
        {
            // Both collections are cleared so that a rebuild starts from empty.
            s_buildings.Clear();
            s_buildingPrefabs.Clear();
            DefineBuildings();
            foreach (BuildingDef def in s_buildings)
            {
                GameObject prefab = BuildingPrefab(def);
                s_buildingPrefabs[def.type] = prefab;
                // Registered under the display name, for example "buildings/Stone mine".
                Engine.RegisterResource("buildings/" + def.name, prefab);
            }
        }

        static void DefineBuildings()
        {
            BuildingCategory general = BuildingCategory.GENERAL, resources = BuildingCategory.RESOURCES, military = BuildingCategory.MILITARY;
            BuildingDef castle = Def(BuildingType.CASTLE, typeof(Castle), "Castle", general, 6f, 10f, 100f, 60f, 50f, 3000, SetupCastle, BuildingLevelType.CASTLE_1, BuildingLevelType.CASTLE_2, BuildingLevelType.CASTLE_3);
            castle.people = 5;
            castle.attraction = 60;
            // Left out of the category panels; BuildBuildingsGUI gives the castle a separate
            // button.
            castle.inMenu = false;
            // The castle's storage is 1500 gold, 600 wood, 300 stone and 500 food, in the order
            // Stores takes them.
            s_buildings.Add(Stores(castle, 1500f, 600f, 300f, 500f));
            BuildingDef house = Def(BuildingType.HOUSE, typeof(BaseBuilding), "House", general, 3f, 4f, 30f, 0f, 0f, 200, null, BuildingLevelType.HOUSE_1, BuildingLevelType.HOUSE_2, BuildingLevelType.HOUSE_3);
            house.people = 5;
            s_buildings.Add(house);
            // Workers sets the worker count and the mood, so the tavern takes 2 workers and gives
            // 1.5 mood.
            s_buildings.Add(Workers(Def(BuildingType.TAVERN, typeof(BaseBuilding), "Tavern", general, 5f, 5f, 60f, 20f, 0f, 300, null, BuildingLevelType.TAVERN_1, BuildingLevelType.TAVERN_2), 2, 1.5f));
            s_buildings.Add(Workers(Def(BuildingType.CHURCH, typeof(Church), "Church", general, 6f, 8f, 80f, 60f, 50f, 400, SetupGatherPoint, BuildingLevelType.CHURCH_1, BuildingLevelType.CHURCH_2), 1, 3f));
            s_buildings.Add(Produces(Workers(Def(BuildingType.MARKET, typeof(Market), "Market", general, 5f, 4f, 60f, 20f, 50f, 300, SetupMarket, BuildingLevelType.MARKET_1, BuildingLevelType.MARKET_2), 2, 1f), ResourceType.GOLD, 6f));
            // The market was the last entry added, so this gives it its own button script.
            s_buildings[s_buildings.Count - 1].button = typeof(MarketButtonGUI);
            // A mood of 0, as here, means BuildingPrefab adds no BuildingMoodModifier.
            s_buildings.Add(Workers(Def(BuildingType.BUILDERS_GUILD, typeof(BuildersGuild), "Builders guild", general, 4f, 5f, 60f, 20f, 0f, 300, null, BuildingLevelType.BUILDERS_GUILD_1, BuildingLevelType.BUILDERS_GUILD_2), 3, 0f));
            // The treasury adds room for gold only, the warehouse for wood and stone, the barn for
            // food; BuildingPrefab drops the zero amounts.
            s_buildings.Add(Stores(Def(BuildingType.TREASURY, typeof(Treasury), "Treasury", general, 4f, 5f, 40f, 60f, 0f, 400, null, BuildingLevelType.TREASURY_1, BuildingLevelType.TREASURY_2), 1000f, 0f, 0f, 0f));
            s_buildings.Add(Stores(Def(BuildingType.STORAGE, typeof(BaseBuilding), "Warehouse", general, 4f, 4f, 50f, 0f, 0f, 300, null, BuildingLevelType.STORAGE_1, BuildingLevelType.STORAGE_2), 0f, 400f, 200f, 0f));
            s_buildings.Add(Stores(Def(BuildingType.STORAGE_FOOD, typeof(BaseBuilding), "Barn", general, 4f, 4f, 50f, 0f, 0f, 300, null, BuildingLevelType.STORAGE_FOOD_1, BuildingLevelType.STORAGE_FOOD_2), 0f, 0f, 0f, 400f));

            s_buildings.Add(Workers(Def(BuildingType.SAWMILL, typeof(Sawmill), "Sawmill", resources, 4f, 4f, 40f, 0f, 0f, 250, SetupSawmill, BuildingLevelType.SAWMIL_1, BuildingLevelType.SAWMIL_2), 3, 0f));
            // The stone mine has three workers, produces 10 stone per worker per minute, and also
            // claims the stone of its cell through s_claims.
            s_buildings.Add(Produces(Workers(Def(BuildingType.MINING_STONE, typeof(MiningBuilding), "Stone mine", resources, 4f, 4f, 60f, 0f, 0f, 250, null, BuildingLevelType.STONE_QUARRY_1, BuildingLevelType.STONE_QUARRY_2), 3, 0f), ResourceType.STONE, 10f));
            s_buildings.Add(Produces(Workers(Def(BuildingType.MINING_GOLD, typeof(MiningBuilding), "Gold mine", resources, 4f, 4f, 60f, 20f, 0f, 250, null, BuildingLevelType.SUNSTONE_WORKSHOP_1, BuildingLevelType.SUNSTONE_WORKSHOP_2), 3, 0f), ResourceType.GOLD, 8f));
            // Farms and the hunter and fishing huts all produce FOOD, but each claims a different
            // cell resource, for example FARM_ANIMAL for the farm.
            s_buildings.Add(Produces(Workers(Def(BuildingType.FARM, typeof(Farm), "Farm", resources, 6f, 3f, 60f, 0f, 0f, 250, SetupFarm, BuildingLevelType.FARM_1, BuildingLevelType.FARM_2), 2, 0f), ResourceType.FOOD, 12f));
            s_buildings.Add(Produces(Workers(Def(BuildingType.FARM_WHEAT, typeof(FarmWheat), "Wheat farm", resources, 6f, 3f, 40f, 0f, 0f, 200, SetupWheatFarm, BuildingLevelType.FARM_WHEAT_1, BuildingLevelType.FARM_WHEAT_2), 2, 0f), ResourceType.FOOD, 10f));
            // The windmill has a worker but no Produces call, so it gets no production modifier.
            BuildingDef windmill = Workers(Def(BuildingType.WINDMILL, typeof(Windmill), "Windmill", resources, 4f, 8f, 60f, 20f, 0f, 250, SetupWindmill, BuildingLevelType.WINDMILL_1, BuildingLevelType.WINDMILL_2), 1, 0f);
            windmill.button = typeof(WindmillButtonGUI);
            s_buildings.Add(windmill);
            s_buildings.Add(Produces(Workers(Def(BuildingType.HUNTER_HUT, typeof(HunterHut), "Hunter hut", resources, 3f, 4f, 40f, 0f, 0f, 200, null, BuildingLevelType.HUNTER_HUT_1, BuildingLevelType.HUNTER_HUT_2), 2, 0f), ResourceType.FOOD, 10f));
            s_buildings.Add(Produces(Workers(Def(BuildingType.FISH_HOUSE, typeof(FishingHouse), "Fishing house", resources, 4f, 4f, 40f, 0f, 0f, 200, SetupFishingHouse, BuildingLevelType.FISHING_HOUSE_1, BuildingLevelType.FISHING_HOUSE_2), 2, 0f), ResourceType.FOOD, 10f));

            // Both barracks use MilitaryBuilding; SetupMilitary tells them apart by the building
            // type on their level.
            s_buildings.Add(Workers(Def(BuildingType.BARRACK_MELLEE, typeof(MilitaryBuilding), "Barracks", military, 6f, 5f, 80f, 40f, 0f, 500, SetupMilitary, BuildingLevelType.BARRACK_MELLEE_1, BuildingLevelType.BARRACK_MELLEE_2), 3, 0f));
            s_buildings.Add(Workers(Def(BuildingType.BARRACK_RANGED, typeof(MilitaryBuilding), "Archery range", military, 6f, 5f, 80f, 20f, 0f, 500, SetupMilitary, BuildingLevelType.ARCHERY_1, BuildingLevelType.ARCHERY_2), 3, 0f));
            s_buildings.Add(Workers(Def(BuildingType.SIEGE_WORKSHOP, typeof(SiegeWorkshop), "Siege workshop", military, 6f, 5f, 100f, 40f, 50f, 500, SetupSiegeWorkshop, BuildingLevelType.SIEGE_WORKSHOP_1, BuildingLevelType.SIEGE_WORKSHOP_2), 2, 0f));

            // The statue has a single level, no workers and no production; its mood of 2 still
            // earns it a BuildingMoodModifier.
            BuildingDef statue = Def(BuildingType.STATUE, typeof(BaseBuilding), "Statue", BuildingCategory.DECORATIONS, 2f, 3f, 20f, 40f, 20f, 150, null, BuildingLevelType.DEC_STATUE1_1);
            statue.mood = 2f;
            statue.attraction = 50;
            statue.decoration = true;
            s_buildings.Add(statue);
        }

        /// <summary>
        /// Returns the same def so the helpers can be nested around a Def call.
        /// </summary>
        static BuildingDef Workers(BuildingDef def, int workers, float mood)
        {
            def.maxWorker = workers;
            def.mood = mood;
            return def;
        }

        // Resources per minute for each worker at work.
        static BuildingDef Produces(BuildingDef def, ResourceType type, float perWorker)
        {
            def.produce = type;
            def.perWorker = perWorker;
            return def;
        }

        // Extra room for gold, wood, stone and food.
        static BuildingDef Stores(BuildingDef def, float gold, float wood, float stone, float food)
        {
            def.storage = new[] { gold, wood, stone, food };
            return def;
        }

        // ---- prefab ----

        static GameObject BuildingPrefab(BuildingDef def)
        {
            // Every building gets the same children, collision boxes and core components. The
            // type-specific parts come from def and from the setup callback, which runs last.
            GameObject root = Prefab(def.name);
            root.layer = Layer(Consts.LAYER_SELECTABLE_OBJECT);
            Go("building_process_ladders", root);
            Go("stone_mask", root);
            Add<AudioSource>(Go("audio_source", root));
            GameObject container = Go("level", root);
            GameObject next = null;
            // The levels above the first are built from the top down, so each one's next level
            // already exists. With three levels, "Castle 3" gets a null next and "Castle 2" gets
            // "Castle 3"; a single-level building skips this loop.
            for (int i = def.levels.Length - 1; i > 0; i--)
            {
                next = Level(def, Prefab(def.name + " " + (i + 1)), i, next);
                Engine.RegisterResource("buildings levels/" + next.name, next);
            }
            // Level 1 is built twice: once as the live level under the container and once as the
            // standalone prefab registered below, and both point to level 2.
            GameObject level = Level(def, Go(def.name + " 1", container), 0, next);
            Engine.RegisterResource("buildings levels/" + def.name + " 1", Level(def, Prefab(def.name + " 1"), 0, next));

            GameObject collision = Go("collision", root);
            collision.layer = Layer(Consts.LAYER_BUILDINGS_COLLISIONS);
            // A trigger box covering the full footprint and height, centred at half height so that
            // it stands on the ground; the castle's box, 6 wide and 10 high, spans 0 to 10.
            BoxCollider forCollision = Add<BoxCollider>(collision);
            forCollision.isTrigger = true;
            forCollision.size = new Vector3(def.sizeX, def.height, def.sizeZ);
            forCollision.center = new Vector3(0f, def.height / 2f, 0f);
            // Unity only sends trigger events when one of the two colliders has a rigidbody;
            // kinematic keeps physics from moving this one.
            Add<Rigidbody>(collision).isKinematic = true;
            Add<BuildingCollisionChecker>(collision);
            GameObject grass = Go("grass_remover", root);
            BoxCollider grassRemover = Add<BoxCollider>(grass);
            grassRemover.isTrigger = true;
            // The grass box is only 1 unit high and centred on the root, so it covers the
            // footprint at ground level.
            grassRemover.size = new Vector3(def.sizeX, 1f, def.sizeZ);

            Add<GroundChecker>(root);
            Add<SelectableObject>(root);
            Add<BaseBuildingMaterials>(root, "m_ghostMaterial", Mat("Ghost"), "m_ghostMaterialCantPlace", Mat("Ghost cant place"),
                "m_ghostMaterialInBuildingRadius", Mat("Ghost in radius"), "m_lvlUpMaterial", Mat("Level up"));
            // Only buildings with workers get a working place, and the script chosen depends on
            // the building's component type.
            if (def.maxWorker > 0)
            {
                if (def.component == typeof(MilitaryBuilding)) Add<MilitaryBuildingWorkingPlace>(root);
                else if (def.component == typeof(Market)) Add<MarketBuildingWorkingPlace>(root);
                else Add<BuildingWorkingPlace>(root);
            }
            BaseBuilding building = (BaseBuilding)root.AddComponent(def.component);
            // The starting values go in first so that the Set call below overrides them.
            FillSerialized(building, 0);
            // The exit and load points sit one unit past the front edge on -Z, for example at z =
            // -3 for a building 4 wide.
            Set(building, "m_currentLvlContaner", container, "m_currentLvl", level, "m_forCollision", forCollision, "m_grassRemover", grassRemover,
                "m_nameLocalizationId", Id(def.type), "m_baseHealth", (float)def.health, "m_combatSizeX", def.sizeX, "m_combatSizeZ", def.sizeZ,
                "m_meshRebuildSize", new Vector3(def.sizeX, def.height, def.sizeZ), "m_faction", Factions.PLAYER, "m_exitBuildingPosition", new Vector3(0f, 0f, -def.sizeZ / 2f - 1f),
                "m_workerLoadPosition", new Vector3(0f, 0f, -def.sizeZ / 2f - 1f), "m_onSelectedSFX", s_silence, "m_hpBarWidth", 1f);
            // The hunter hut gets its own modifier type and every other producer the base type,
            // each with its amount per worker.
            if (def.produce != ResourceType.NONE)
            {
                BuildingResourceModifier production = def.type == BuildingType.HUNTER_HUT ? Add<HunterHutResourceModifier>(root) : Add<BuildingResourceModifier>(root);
                Set(production, "m_resourceType", def.produce, "m_ammountPerWorker", def.perWorker);
            }
            // Producers listed in s_claims also take a cell resource, which can differ from what
            // they produce.
            if (s_claims.ContainsKey(def.type)) Add<ResourceBuilding>(root, "m_type", s_claims[def.type]);
            if (def.storage != null)
            {
                List<MaxResourcesModifier.ResourceData> room = new List<MaxResourcesModifier.ResourceData>();
                ResourceType[] types = { ResourceType.GOLD, ResourceType.WOOD, ResourceType.STONE, ResourceType.FOOD };
                for (int i = 0; i < types.Length; i++)
                {
                    // Zero amounts are skipped, so the treasury ends up with a single entry of
                    // 1000 GOLD.
                    if (def.storage[i] > 0f) room.Add(new MaxResourcesModifier.ResourceData { type = types[i], count = def.storage[i] });
                }
                Add<BuildingMaxResourceModifier>(root, "m_resource", room);
            }
            // The market always gets the market mood modifier; other buildings get the plain one
            // only when their mood is not zero.
            if (def.type == BuildingType.MARKET) Add<MarketMoodModifier>(root, "m_moodType", MoodType.MARKET);
            else if (def.mood != 0f) Add<BuildingMoodModifier>(root, "m_moodType", MoodType.BUILDING);
            if (def.decoration) Set(building, "m_isDecoration", true);
            NearPositions(root, def);
            // Setup runs last because some callbacks need the parts built above; SetupMilitary,
            // for example, reads the level under the container.
            if (def.setup != null) def.setup(root, building);
            return root;
        }

        // Level i of a building (0 the first): higher levels hold more and cost more. The castle's first level is free.
        static GameObject Level(BuildingDef def, GameObject level, int i, GameObject next)
        {
            // k grows by half per level: 1, 1.5, 2. A house's 200 health gives 200, 300 and 400,
            // and its 5 people give 5, 7.5 and 10.
            float k = 1f + 0.5f * i;
            // The castle's first level costs nothing; its later levels use k like every other
            // building.
            float cost = def.type == BuildingType.CASTLE && i == 0 ? 0f : k;
            // Attraction doesn't scale. Worker slots grow by one per level, for example 3 then 4
            // for the barracks, and stay 0 for buildings without workers.
            BuildingStats stats = Asset<BuildingStats>(def.name + " stats " + (i + 1), "health", (int)(def.health * k), "mood", def.mood * k,
                "attraction", def.attraction, "people", def.people * k, "maxWorker", def.maxWorker > 0 ? def.maxWorker + i : 0);
            // Market, windmill and farm levels get their own level scripts; all other buildings
            // get a plain BuildingLevel.
            BuildingLevel kind = def.type == BuildingType.MARKET ? MarketLooks(level)
                : def.type == BuildingType.WINDMILL ? Add<WindmillLevel>(level, "m_rotor", Go("rotor", level))
                : def.type == BuildingType.FARM ? Add<FarmLevel>(level, "m_anim", Add<Animator>(level), "m_gate", Go("gate", level))
                : Add<BuildingLevel>(level);
            Set(kind, "m_localizationId", Id(def.type), "m_type", def.type,
                "m_lvlType", def.levels[i], "m_height", def.height, "m_stats", stats, "m_nextLvl", next);
            // The price of a level is the base cost times k, so the market's second level costs 90
            // wood, 30 stone and 75 gold.
            Add<PriceHolder>(level, "m_price", Asset<PriceData>(def.name + " price " + (i + 1), "m_gold", def.gold * cost, "m_wood", def.wood * cost, "m_stone", def.stone * cost));
            LevelLook(level, new Vector3(def.sizeX, def.height, def.sizeZ));
            return level;
        }

        // A level's view, its walkable surfaces, the box the graphs avoid and the box a click selects, of the given size.
        static void LevelLook(GameObject level, Vector3 size)
        {
            Add<BuildingLevelView>(level);
            Go("graph_walkable", level).layer = Layer(Consts.LAYER_GRAPH_WALKABLE);
            Go("agent_walkable", level).layer = Layer(Consts.LAYER_AGENT_WALKABLE);
            GameObject obstacle = Go("graph_obstacle", level);
            obstacle.layer = Layer(Consts.LAYER_GRAPH_OBSTACLE);
            BoxCollider box = Add<BoxCollider>(obstacle);
            // The obstacle box matches the footprint and height and stands on the ground; the
            // selection box below copies its size and centre.
            box.size = size;
            box.center = new Vector3(0f, size.y / 2f, 0f);
            GameObject selection = Go("buildings_collision", level, false);
            selection.layer = Layer(Consts.LAYER_BUILDINGS_COLLISIONS);
            BoxCollider select = Add<BoxCollider>(selection);
            select.size = box.size;
            select.center = box.center;
        }

        // Where agents stand to work at or enter the building: one position in front of each side.
        static void NearPositions(GameObject root, BuildingDef def)
        {
            Add<NearBuildingPositionsManager>(Go("near_building_positions", root), "m_nearBuildingPosition_prefab", s_nearPositionPrefab);
        }

        static GameObject s_nearPositionPrefab;

        // ---- per-type data ----

        static void SetupCastle(GameObject root, BaseBuilding building)
        {
            // The castle is 6 wide, so its front edge is at z = -3; the worker position stands 2
            // units beyond that edge and the bonfire 5.
            Set(building, "m_positionForWorker", Go("worker position", root, new Vector3(0f, 0f, -5f)).transform,
                "m_bonfirePosition", Go("bonfire", root, new Vector3(0f, 0f, -8f)).transform, "m_startUnit", s_startUnitPrefab,
                "m_baseTimeToNextWorker", 20f, "m_baseNextWorkerTimeIncrease", 1f, "m_functionType", BuildingFunctionType.MAIN_TARGET);
            GameObject lantern = Go("Lantern", root, new Vector3(2f, 3f, -5f));
            Add<Lantern>(lantern, "m_light", Go("light", lantern, false));
        }

        static void SetupGatherPoint(GameObject root, BaseBuilding building)
        {
            // Only the church uses this; its gather point is 3 units past the front edge of its
            // 6-wide footprint.
            Set(building, "m_gatherPoint", Go("gather point", root, new Vector3(0f, 0f, -6f)), "m_gatherPointChanged", s_silence);
        }

        static void SetupMarket(GameObject root, BaseBuilding building)
        {
            GameObject radius = Go("bonus radius", root, false);
            Add<cakeslice.Outline>(radius);
            GameObject text = Go("bonus text", root, false);
            Add<TMPro.TextMeshPro>(text);
            Add<Billboard>(text);
            // The market gets its bonus radius and text objects along with a bonus radius of 15.
            Set(building, "m_tradingPlace", Go("trading place", root, new Vector3(0f, 0f, -4f)).transform, "m_bonusRadiusCylinder", radius,
                "m_bonusText", text, "m_bonusMeshFilter", Add<MeshFilter>(radius),
                "m_bonusRadius", 15f, "m_maxBonus", 0.5f, "m_bonusStep", 0.1f);
        }

        // A market level holds four looks (one is kept at random), each with a view of every special good.
        static BuildingLevel MarketLooks(GameObject level)
        {
            // Each of the four looks gets one view per special good, skipping NONE.
            List<GameObject> looks = new List<GameObject>();
            for (int i = 0; i < 4; i++)
            {
                GameObject look = Go("look " + (i + 1), level);
                foreach (SpecialResourcesType type in Enum.GetValues(typeof(SpecialResourcesType)))
                {
                    if (type != SpecialResourcesType.NONE) Add<MarketResourceView>(Go(type.ToString(), look, false), "m_type", type);
                }
                looks.Add(look);
            }
            return Add<MarketLevel>(level, "m_marketType", looks);
        }

        static void SetupFarm(GameObject root, BaseBuilding building)
        {
            List<Transform> path = new List<Transform>(), area = new List<Transform>();
            for (int i = 0; i < 4; i++)
            {
                // i walks round the square: (-3,-3), (3,-3), (3,3), (-3,3), which are the corners
                // of the 6-wide farm. The walk area uses the same corners scaled by 1.2, for
                // example (-3.6,-3.6).
                float x = (i == 0 || i == 3) ? -3f : 3f, z = i < 2 ? -3f : 3f;
                path.Add(Go("path " + i, root, new Vector3(x, 0f, z)).transform);
                area.Add(Go("area " + i, root, new Vector3(x * 1.2f, 0f, z * 1.2f)).transform);
            }
            Set(building, "m_pathPoints", path, "m_animalWalkAreaPoints", area, "m_farmCenter", Go("center", root).transform,
                "m_sheepSound", s_silence, "m_cowSound", s_silence, "m_emptySound", s_silence);
        }

        static void SetupWheatFarm(GameObject root, BaseBuilding building)
        {
            GameObject field = Go("wheat", root);
            // The wheat field's size of 6 matches the wheat farm's footprint, and the field
            // doesn't spawn at start.
            Set(building, "m_wheatSpawner", Add<WheetSpawner>(field, "m_spawnAtStart", false, "m_size", 6f),
                "m_millerPoint", Go("miller point", root, new Vector3(0f, 0f, -5f)).transform);
        }

        static void SetupWindmill(GameObject root, BaseBuilding building)
        {
            Set(building, "m_rotationAudioSource", Add<AudioSource>(Go("rotation audio", root)), "m_wheatBonusPercent", 0.2f, "m_rotationSpeed", 30f);
        }

        static void SetupFishingHouse(GameObject root, BaseBuilding building)
        {
            List<Transform> water = new List<Transform>(), ground = new List<Transform>();
            List<GameObject> chairs = new List<GameObject>();
            for (int i = 0; i < 2; i++)
            {
                // Two fishing spots. i = 0 gives water at (-1, -3.5), ground at (-1.5, 1.5) and a
                // chair at (-1, -2.5); i = 1 mirrors these in x.
                water.Add(Go("in water " + i, root, new Vector3(-1f + 2f * i, 0f, -3.5f)).transform);
                ground.Add(Go("on ground " + i, root, new Vector3(-1.5f + 3f * i, 0f, 1.5f)).transform);
                GameObject chair = Go("chair " + i, root, new Vector3(-1f + 2f * i, 0f, -2.5f));
                // Turned 180 degrees so that each chair faces -Z, towards its water point.
                chair.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
                chairs.Add(chair);
            }
            Set(building, "m_fish", Go("fish", root, false), "m_pointsInWater", water, "m_pointsOnGround", ground, "m_chairs", chairs,
                "m_pointsCount", 16, "m_checkWaterRadius", 3.5f);
        }

        // The sawmill ranks its trees by path length with its own seeker.
        static void SetupSawmill(GameObject root, BaseBuilding building)
        {
            Add<Pathfinding.Seeker>(root).graphMask = Consts.LAYERED_GRID_GRAPH;
        }

        static void SetupMilitary(GameObject root, BaseBuilding building)
        {
            // Both barracks share one component, so the kind of barracks comes from the building
            // type that Level set on the level.
            bool melee = building.GetComponentInChildren<BuildingLevel>().type == BuildingType.BARRACK_MELLEE;
            for (int i = 0; i < 3; i++)
            {
                // Three places at x = -2, 0 and 2, 5 units in front, turned to face -Z so that the
                // target's local offset points away from the building.
                GameObject place = Go("training place " + (i + 1), root, new Vector3(-2f + 2f * i, 0f, -5f));
                place.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
                // Melee targets stand 0.9 units ahead and ranged targets 6 units ahead.
                GameObject target = Go("target", place, new Vector3(0f, 0f, melee ? 0.9f : 6f));
                // The targets belong to ORCS and have m_godMode set.
                Add<TrainingPlace>(place, "m_placeType", melee ? CombatType.MELEE : CombatType.RANGED, "m_target", Add<TrainingTarget>(target,
                    "m_audioSource", Add<AudioSource>(target), "m_takeDamageSound", s_silence, "m_godMode", true, "m_baseHealth", 100f, "m_faction", Factions.ORCS,
                    "m_onSelectedSFX", s_silence));
            }
            // The melee barracks offer three unit prefabs and the archery range only the archer.
            Set(building, "m_unitPref", melee ? List(s_knightPrefab, s_spearmanPrefab, s_knight2hPrefab) : List(s_archerPrefab), "m_squadSpawnPosition", new Vector3(0f, 0f, -5f), "m_gatherPoint", Go("gather point", root, new Vector3(0f, 0f, -8f)),
                "m_gatherPointChanged", s_silence);
        }

        // Two slots in front of the workshop where its siege builders assemble the engines bought in its panel.
        static void SetupSiegeWorkshop(GameObject root, BaseBuilding building)
        {
            List<SiegeBuildPlace> places = new List<SiegeBuildPlace>();
            for (int i = 0; i < 2; i++)
            {
                // The slots sit at x = -2 and 2, 5 units in front of the workshop.
                GameObject slot = Go("siege place " + (i + 1), root, new Vector3(-2f + 4f * i, 0f, -5f));
                places.Add(Add<SiegeBuildPlace>(slot, "m_place", Go("place", slot)));
            }
            Set(building, "m_siegePref", s_siegeKits, "m_places", places);
        }

        // ---- build menu ----

        static void BuildBuildingsGUI(GameObject ingame)
        {
            GameObject g = Ui("Buildings", ingame);
            BuildingsGUI gui = Add<BuildingsGUI>(g);
            GameObject holder = Ui("Categories", g);
            List<BuildingCategoryGUI> categoryButtons = new List<BuildingCategoryGUI>(), categories = new List<BuildingCategoryGUI>();
            // The category is the index cast to BuildingCategory, so names and handlers must
            // follow the enum's order.
            string[] names = { "General", "Military", "Decorations", "Resources" };
            string[] handlers = { "ShowGeneral", "ShowMilitary", "ShowDecorations", "ShowResources" };
            Dictionary<BuildingCategory, GameObject> panels = new Dictionary<BuildingCategory, GameObject>();
            for (int i = 0; i < names.Length; i++)
            {
                BuildingCategory category = (BuildingCategory)i;
                BuildingCategoryGUI button = Add<BuildingCategoryGUI>(Btn(holder, names[i], gui, handlers[i]));
                button.category = category;
                categoryButtons.Add(button);
                // The category buttons start hidden.
                button.gameObject.SetActive(false);
                GameObject panel = Ui(names[i] + " buildings", g);
                Add<BuildingCategoryGUI>(panel).category = category;
                categories.Add(panel.GetComponent<BuildingCategoryGUI>());
                panels[category] = panel;
            }
            GameObject castle = null;
            foreach (BuildingDef def in s_buildings)
            {
                // The castle button goes straight under the menu instead of into a panel. Other
                // defs with inMenu false get no button, and a category with no panel would make
                // the lookup throw.
                if (def.type == BuildingType.CASTLE) castle = BuildingButton(g, def);
                else if (def.inMenu) BuildingButton(panels[def.category], def);
            }
            // The defence buttons join the military panel after its buildings.
            DefenceButtons(panels[BuildingCategory.MILITARY]);
            Set(gui, "m_categories", categories, "m_categoryButtons", categoryButtons, "m_categoryButtonsHolder", holder, "m_castleButton", castle);
        }

        static GameObject BuildingButton(GameObject parent, BuildingDef def)
        {
            GameObject g = Ui(def.name, parent);
            Image icon = Img(g, "icon");
            icon.material = Mat("Icon");
            Add<Button3D>(g, "renderOnMouseOver", false, "m_selection", Img(g, "selection"));
            // The button script comes from def.button, for example MarketButtonGUI for the market.
            BuildingButtonGUI button = (BuildingButtonGUI)g.AddComponent(def.button);
            FillSerialized(button, 0);
            // The name and description ids come from the type, so the market gets "market" and
            // "market_info".
            Set(button, "m_buildingType", def.type, "m_nameId", Id(def.type), "m_descriptionId", Id(def.type) + "_info");
            // A click calls CreateBuilding on the button script.
            Engine.AddPersistentListener(Add<Button>(g).onClick, button, "CreateBuilding");
            Label(g, "Label", def.name);
            return g;
        }
    }
}
