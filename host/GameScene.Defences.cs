using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host
{
    // The defences: wall segments (the cells' WallCreator builds them edge by edge), their build menu buttons.
    public static partial class GameScene
    {
        sealed class WallDef
        {
            public BuildingType type;
            public BuildingLevelType level;
            public string name;
            public Type view;
            public float wood, stone, height;
            public int health;
        }

        static readonly WallDef[] s_walls =
        {
            new WallDef { type = BuildingType.WOOD_FENCE, level = BuildingLevelType.FENCE_WALL, name = "Wood fence", view = typeof(WoodFenceSegment), wood = 5f, height = 1.5f, health = 100 },
            new WallDef { type = BuildingType.WOOD_WALL, level = BuildingLevelType.WOOD_WALL, name = "Wood wall", view = typeof(WoodWallSegment), wood = 10f, height = 3f, health = 250 },
            new WallDef { type = BuildingType.STONE_WALL, level = BuildingLevelType.STONE_WALL, name = "Stone wall", view = typeof(StoneWallSegment), stone = 10f, height = 3.5f, health = 600 },
        };

        static readonly Dictionary<BuildingType, GameObject> s_defencePrefabs = new Dictionary<BuildingType, GameObject>();

        // Built after the cell prefab, whose WallCreator takes the segment prefabs.
        static void BuildDefenceAssets()
        {
            s_defencePrefabs.Clear();
            GameObject nextType = null;
            for (int i = s_walls.Length - 1; i >= 0; i--)
            {
                GameObject level = WallLevel(s_walls[i], Prefab(s_walls[i].name + " level"), nextType);
                s_defencePrefabs[s_walls[i].type] = WallSegmentPrefab(s_walls[i], nextType);
                nextType = level;
            }
            foreach (KeyValuePair<BuildingType, GameObject> pair in s_defencePrefabs)
            {
                Engine.RegisterResource("buildings/" + pair.Value.name, pair.Value);
            }
            Set(s_cellPrefab.GetComponent<MapCell>(), "m_woodFenceSegment", s_defencePrefabs[BuildingType.WOOD_FENCE].GetComponent<BaseWallSegment>(),
                "m_woodWallSegment", s_defencePrefabs[BuildingType.WOOD_WALL].GetComponent<BaseWallSegment>(),
                "m_stoneWallSegment", s_defencePrefabs[BuildingType.STONE_WALL].GetComponent<BaseWallSegment>());
        }

        static void DefenceButtons(GameObject panel)
        {
            foreach (WallDef wall in s_walls)
            {
                BuildingButton(panel, new BuildingDef { type = wall.type, name = wall.name });
            }
        }

        static GameObject WallSegmentPrefab(WallDef def, GameObject nextType)
        {
            GameObject root = Prefab(def.name);
            root.layer = Layer(Consts.LAYER_SELECTABLE_OBJECT);
            GameObject ladders = Go("building_process_ladders", root);
            GameObject ladderBase = Go("base", ladders);
            BoxCollider ladderBox = Add<BoxCollider>(ladderBase);
            ladderBox.isTrigger = true;
            Add<BuildingProcessLaddersBase>(ladderBase, "m_collider", ladderBox, "m_ltAngle", Go("lt", ladderBase).transform, "m_rtAngle", Go("rt", ladderBase).transform,
                "m_rbAngle", Go("rb", ladderBase).transform, "m_lbAngle", Go("lb", ladderBase).transform, "m_topLine", Go("top", ladderBase).transform,
                "m_rightLine", Go("right", ladderBase).transform, "m_bottomLine", Go("bottom", ladderBase).transform, "m_leftLine", Go("left", ladderBase).transform);
            Go("stone_mask", root);
            Add<AudioSource>(Go("audio_source", root));
            GameObject container = Go("level", root);
            GameObject level = WallLevel(def, Go(def.name + " 1", container), nextType);

            GameObject collision = Go("collision", root);
            collision.layer = Layer(Consts.LAYER_BUILDINGS_COLLISIONS);
            BoxCollider forCollision = Add<BoxCollider>(collision);
            forCollision.isTrigger = true;
            Add<Rigidbody>(collision).isKinematic = true;
            Add<BuildingCollisionChecker>(collision);
            BoxCollider grassRemover = Add<BoxCollider>(Go("grass_remover", root));
            grassRemover.isTrigger = true;
            GameObject destroyed = Go("destroyed", root, false);
            Add<BoxCollider>(destroyed).isTrigger = true;
            GameObject onWall = Prefab("On wall position");
            Add<CharacterWallPosition>(onWall, "m_indicator", Add<MeshRenderer>(Go("indicator", onWall)), "materialCanReach", Mat("Can reach"), "materialCanNotReach", Mat("Can not reach"));

            Add<GroundChecker>(root);
            Add<SelectableObject>(root);
            Add<BaseBuildingMaterials>(root, "m_ghostMaterial", Mat("Ghost"), "m_ghostMaterialCantPlace", Mat("Ghost cant place"),
                "m_ghostMaterialInBuildingRadius", Mat("Ghost in radius"), "m_lvlUpMaterial", Mat("Level up"));
            Add<BaseWallSegment>(root, "m_currentLvlContaner", container, "m_currentLvl", level, "m_forCollision", forCollision, "m_grassRemover", grassRemover,
                "m_destroyedObject", destroyed, "m_destroyedDebrisPrefab", Prefab("Wall debris"), "m_characterPositionOnWallPrefab", onWall,
                "m_onWallPositionsHolder", Go("on wall positions", root).transform, "m_nameLocalizationId", Id(def.type), "m_baseHealth", (float)def.health,
                "m_faction", Factions.PLAYER, "m_onSelectedSFX", s_silence, "m_hpBarWidth", 1f);
            Add<NearBuildingPositionsManager>(Go("near_building_positions", root), "m_nearBuildingPosition_prefab", s_nearPositionPrefab);
            return root;
        }

        // One wall type's look: its parts are laid along the segment by the type's WallView.
        static GameObject WallLevel(WallDef def, GameObject level, GameObject nextType)
        {
            BuildingStats stats = Asset<BuildingStats>(def.name + " stats", "health", def.health);
            Add<BuildingLevel>(level, "m_localizationId", Id(def.type), "m_type", def.type, "m_lvlType", def.level, "m_height", def.height,
                "m_stats", stats, "m_nextType", nextType);
            Add<PriceHolder>(level, "m_price", Asset<PriceData>(def.name + " price", "m_wood", def.wood, "m_stone", def.stone));
            Add<BuildingLevelView>(level);
            Go("graph_walkable", level).layer = Layer(Consts.LAYER_GRAPH_WALKABLE);
            Go("agent_walkable", level).layer = Layer(Consts.LAYER_AGENT_WALKABLE);
            GameObject obstacle = Go("graph_obstacle", level);
            obstacle.layer = Layer(Consts.LAYER_GRAPH_OBSTACLE);
            Add<BoxCollider>(obstacle);
            GameObject physics = Go("physics", level);
            physics.layer = Layer(Consts.LAYER_WALLS);
            Add<BoxCollider>(physics);
            GameObject parts = Go("parts", level);
            Add<BuildingProcess>(parts);
            WallView view = (WallView)level.AddComponent(def.view);
            FillSerialized(view, 0);
            Set(view, "m_physics", physics.transform, "m_wallParts", parts.transform, "m_arrowsDeffence1", Go("arrows 1", level),
                "m_arrowsDeffence2", Go("arrows 2", level), "m_graphObstacleCollider", Go("obstacle", level, false), "m_wallHeight", def.height);
            if (def.view == typeof(WoodFenceSegment))
            {
                Set(view, "m_wallPartPrefab", WallPart("Fence part", 0.3f), "m_wallBotPrefab", WallPart("Fence bottom", 1f), "m_torchPrefab", WallPart("Fence torch", 2.5f));
            }
            else if (def.view == typeof(WoodWallSegment))
            {
                Set(view, "m_wallPart1Prefab", WallPart("Wood wall part", 0.3f), "m_wallPart2Prefab", WallPart("Wood wall part 2", 0.3f),
                    "m_wallFloorPrefab", WallPart("Wood wall floor", 1f), "m_stolbPrefab", WallPart("Wood wall post", 1.5f),
                    "m_fenceMidPrefab", WallPart("Wood wall fence", 1f), "m_fenceCornerPrefab", WallPart("Wood wall corner", 1f));
            }
            else
            {
                GameObject cylinder = WallPart("Stone wall top cylinder", 1f);
                Add<cakeslice.Outline>(cylinder);
                Set(view, "m_wallPartPrefab", WallPart("Stone wall part", 1f), "m_wallBrickPrefab", WallPart("Stone brick", 0.5f),
                    "m_topBoxPrefab", WallPart("Stone wall top", 1f), "m_topBoxCylinderPrefab", cylinder, "m_box", Go("box", level).transform);
            }
            return level;
        }

        static GameObject WallPart(string name, float length)
        {
            GameObject g = Prefab(name);
            Add<MeshRenderer>(g);
            Add<WallElement>(g, "m_length", length);
            return g;
        }
    }
}
