using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host
{
    // The defences: wall segments (the cells' WallCreator builds them edge by edge), towers on corners and gates on walled
    // edges, their build menu and panel buttons.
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

        // A tower's side doors open at the walls' walk: between the wood wall's (3 m) and the stone wall's (3.5 m).
        const float TowerDoorHeight = 3.25f;
        // How far inside a side door its stairs start.
        const float TowerDoorDepth = 0.6f;
        static readonly string[] s_towerSides = { "l", "r", "b", "f" };
        // Out of each side (the left door on the tower's right: Tower.UpdateShownDoors opens it toward a wall there).
        static readonly Vector3[] s_towerSideOut = { Vector3.right, Vector3.left, Vector3.back, Vector3.forward };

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
            for (int i = s_towers.Length - 1; i >= 0; i--)
            {
                bool upgrades = i + 1 < s_towers.Length && s_towers[i + 1].gate == s_towers[i].gate;
                GameObject level = TowerLook(s_towers[i], Prefab(s_towers[i].name + " level"), upgrades ? nextType : null);
                s_defencePrefabs[s_towers[i].type] = TowerPrefab(s_towers[i], upgrades ? nextType : null);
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
            BuildingButton(panel, new BuildingDef { type = BuildingType.TOWER_WOOD, name = "Wood tower" });
            BuildingButton(panel, new BuildingDef { type = BuildingType.TOWER_STONE, name = "Stone tower" });
            BuildingButton(panel, new BuildingDef { type = BuildingType.GATE_FENCE, name = "Gate", button = typeof(GateButtonGUI) });
        }

        // The building panel's actions for walls, towers and gates.
        static void DefenceGridButtons(GameObject grid)
        {
            GridButton<BuildTwoSideWallButton>(grid, "Two sides", "two_side_wall");
            GridButton<ChangeSideButton>(grid, "Change side", "change_side");
            GridButton<RotateTowerButton>(grid, "Rotate tower", "rotate_tower");
            GridButton<AddRemoveTowerGroundDoor>(grid, "Ground door", "ground_door");
            GridButton<OpenCloseGateButton>(grid, "Open gate", "open_close_gate");
            GameObject open = grid.transform.Find("Open gate").gameObject;
            Set(open.GetComponent<OpenCloseGateButton>(), "m_icon", Img(open, "Icon"), "m_openDoor", Sprite("Door open"), "m_closedDoor", Sprite("Door closed"));
            GridButton<LockDoorButton>(grid, "Lock gate", "lock_door");
            GameObject lockGate = grid.transform.Find("Lock gate").gameObject;
            Set(lockGate.GetComponent<LockDoorButton>(), "m_caption", Text(lockGate, "State"));
        }

        static GameObject WallSegmentPrefab(WallDef def, GameObject nextType)
        {
            GameObject root = DefenceRoot(def.name);
            GameObject container = root.transform.Find("level").gameObject;
            GameObject level = WallLevel(def, Go(def.name + " 1", container), nextType);
            GameObject onWall = Prefab("On wall position");
            Add<CharacterWallPosition>(onWall, "m_indicator", Add<MeshRenderer>(Go("indicator", onWall)), "materialCanReach", Mat("Can reach"), "materialCanNotReach", Mat("Can not reach"));
            Add<BaseWallSegment>(root, "m_characterPositionOnWallPrefab", onWall, "m_onWallPositionsHolder", Go("on wall positions", root).transform);
            return DefenceBuilding(root, root.GetComponent<BaseWallSegment>(), level, def.type, def.health);
        }

        // The parts every defence shares with other buildings: build ladders, stone mask, sound, level container, colliders.
        static GameObject DefenceRoot(string name)
        {
            GameObject root = Prefab(name);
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
            Go("level", root);
            GameObject collision = Go("collision", root);
            collision.layer = Layer(Consts.LAYER_BUILDINGS_COLLISIONS);
            BoxCollider forCollision = Add<BoxCollider>(collision);
            forCollision.isTrigger = true;
            Add<Rigidbody>(collision).isKinematic = true;
            Add<BuildingCollisionChecker>(collision);
            // Under the body of the collision checker, so a gate's checker does not count the gate itself.
            Add<BoxCollider>(Go("grass_remover", collision)).isTrigger = true;
            Add<BoxCollider>(Go("destroyed", root, false)).isTrigger = true;
            Add<GroundChecker>(root);
            Add<SelectableObject>(root);
            Add<BaseBuildingMaterials>(root, "m_ghostMaterial", Mat("Ghost"), "m_ghostMaterialCantPlace", Mat("Ghost cant place"),
                "m_ghostMaterialInBuildingRadius", Mat("Ghost in radius"), "m_lvlUpMaterial", Mat("Level up"));
            return root;
        }

        static GameObject DefenceBuilding(GameObject root, BaseBuilding building, GameObject level, BuildingType type, int health)
        {
            Set(building, "m_currentLvlContaner", root.transform.Find("level").gameObject, "m_currentLvl", level,
                "m_forCollision", root.transform.Find("collision").GetComponent<BoxCollider>(), "m_grassRemover", root.transform.Find("collision").Find("grass_remover").GetComponent<BoxCollider>(),
                "m_destroyedObject", root.transform.Find("destroyed").gameObject, "m_destroyedDebrisPrefab", Prefab("Debris"), "m_nameLocalizationId", Id(type),
                "m_baseHealth", (float)health, "m_faction", Factions.PLAYER, "m_onSelectedSFX", s_silence, "m_hpBarWidth", 1f);
            Add<NearBuildingPositionsManager>(Go("near_building_positions", root), "m_nearBuildingPosition_prefab", s_nearPositionPrefab);
            foreach (BaseBuildingLineSegmentInCellSide side in Enum.GetValues(typeof(BaseBuildingLineSegmentInCellSide))) Add<BaseBuildingLineSegmentInCell>(root, "m_side", side);
            return root;
        }

        // One wall type's look: its parts are laid along the segment by the type's WallView.
        static GameObject WallLevel(WallDef def, GameObject level, GameObject nextType)
        {
            DefenceLevel<BuildingLevel>(level, def.name, def.type, def.level, def.height, def.health, def.wood, def.stone, nextType, Vector3.one);
            GameObject physics = Go("physics", level);
            physics.layer = Layer(Consts.LAYER_WALLS);
            Add<BoxCollider>(physics);
            GameObject parts = Go("parts", level);
            Add<BuildingProcess>(parts);
            GameObject arrows = Go("arrows 1", level);
            if (def.type != BuildingType.WOOD_FENCE)
            {
                // The walk on the top (BaseWallSegment stretches graph_walkable along the segment) and a ladder up to it from the
                // ground on the inner side (arrows 1 turns round with the defended side).
                BoxCollider top = Add<BoxCollider>(level.transform.Find("graph_walkable").gameObject);
                top.center = new Vector3(0f, def.height, 0f);
                top.size = new Vector3(1f, 0.1f, 1f);
                Add<Pathfinding.NodeLink2>(Go("ladder", arrows, new Vector3(1.5f, 0f, 0f)), "end", Go("ladder top", arrows, new Vector3(0f, def.height, 0f)).transform);
            }
            WallView view = (WallView)level.AddComponent(def.view);
            FillSerialized(view, 0);
            Set(view, "m_physics", physics.transform, "m_wallParts", parts.transform, "m_arrowsDeffence1", arrows,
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
                // The joins of two stone walls' tops have their outline turned off.
                GameObject top = WallPart("Stone wall top", 1f), cylinder = WallPart("Stone wall top cylinder", 1f);
                Add<cakeslice.Outline>(top);
                Add<cakeslice.Outline>(cylinder);
                Set(view, "m_wallPartPrefab", WallPart("Stone wall part", 1f), "m_wallBrickPrefab", WallPart("Stone brick", 0.5f),
                    "m_topBoxPrefab", top, "m_topBoxCylinderPrefab", cylinder, "m_box", Go("box", level).transform);
            }
            return level;
        }

        // A level of a defence: its stats, price, look, graph and selection colliders; nextType is what Upgrade turns it into.
        static T DefenceLevel<T>(GameObject level, string name, BuildingType type, BuildingLevelType lvlType, float height, int health, float wood, float stone,
            GameObject nextType, Vector3 size) where T : BuildingLevel
        {
            BuildingStats stats = Asset<BuildingStats>(name + " stats", "health", health);
            T buildingLevel = Add<T>(level, "m_localizationId", Id(type), "m_type", type, "m_lvlType", lvlType, "m_height", height,
                "m_stats", stats, "m_nextType", nextType);
            Add<PriceHolder>(level, "m_price", Asset<PriceData>(name + " price", "m_wood", wood, "m_stone", stone));
            LevelLook(level, size);
            return buildingLevel;
        }

        sealed class TowerDef
        {
            public BuildingType type;
            public BuildingLevelType level;
            public string name;
            public bool gate;
            public float wood, stone, sizeX, sizeZ, height;
            public int health;
        }

        // A gate is wider than a wall segment (an edge is cut into segments of at most 5 m), so the segments under a gate
        // always end inside it and are cut (Map.CutWallsWithTower); gate points lie only on edges of 7 m or more.
        static readonly TowerDef[] s_towers =
        {
            new TowerDef { type = BuildingType.TOWER_WOOD, level = BuildingLevelType.WOOD_TOWER_1, name = "Wood tower", wood = 40f, sizeX = 3f, sizeZ = 3f, height = 6f, health = 600 },
            new TowerDef { type = BuildingType.TOWER_STONE, level = BuildingLevelType.STONE_TOWER_1, name = "Stone tower", stone = 60f, sizeX = 3f, sizeZ = 3f, height = 7f, health = 1200 },
            new TowerDef { type = BuildingType.GATE_FENCE, level = BuildingLevelType.FENCE_GATE_1, name = "Fence gate", gate = true, wood = 10f, sizeX = 6f, sizeZ = 1.5f, height = 2f, health = 150 },
            new TowerDef { type = BuildingType.GATE_WOOD, level = BuildingLevelType.WOOD_GATE_1, name = "Wood gate", gate = true, wood = 30f, sizeX = 6f, sizeZ = 1.5f, height = 4f, health = 400 },
            new TowerDef { type = BuildingType.GATE_STONE, level = BuildingLevelType.STONE_GATE_1, name = "Stone gate", gate = true, stone = 40f, sizeX = 6f, sizeZ = 1.5f, height = 4.5f, health = 900 },
        };

        // A tower stands on a corner of the captured area, a gate on a walled edge; both are Towers.
        static GameObject TowerPrefab(TowerDef def, GameObject nextType)
        {
            GameObject root = DefenceRoot(def.name);
            BoxCollider forCollision = root.transform.Find("collision").GetComponent<BoxCollider>();
            forCollision.size = new Vector3(def.sizeX, def.height, def.sizeZ);
            forCollision.center = new Vector3(0f, def.height / 2f, 0f);
            GameObject level = TowerLook(def, Go(def.name + " 1", root.transform.Find("level").gameObject), nextType);
            Tower tower = Add<Tower>(root, "m_siegePosition", Go("siege position", root, new Vector3(0f, def.height, 0f)).transform, "m_combatSizeX", def.sizeX, "m_combatSizeZ", def.sizeZ,
                "m_meshRebuildSize", new Vector3(def.sizeX, def.height, def.sizeZ), def.gate ? "m_isGate" : "m_isTower", true);
            if (def.gate)
            {
                GameObject price = Go("price", root, new Vector3(0f, def.height + 2f, 0f));
                Add<TMPro.TextMeshPro>(price);
                Add<Billboard>(price);
                Set(tower, "m_gatePriceText", price);
            }
            else
            {
                // Inside each side door, at the foot of its stairs, a place on the tower's landing, which the tower joins to
                // its walls' places (Tower.AfterWallLinksRebuilded); they stay through the tower's levels, and each level's
                // top places are joined to them (TowerLevelPlaces), so a wall's walk leads up the stairs onto the top.
                List<CharacterWallPosition> doorPlaces = new List<CharacterWallPosition>();
                for (int i = 0; i < s_towerSides.Length; i++)
                {
                    doorPlaces.Add(TowerPlace(s_towerSides[i] + " door place", root, Vector3.Scale(s_towerSideOut[i], new Vector3(def.sizeX / 2f - TowerDoorDepth, 0f, def.sizeZ / 2f - TowerDoorDepth))
                        + Vector3.up * TowerDoorHeight));
                }
                // The door places are joined to each other across the landing, whatever level stands.
                doorPlaces.ForEach(a => doorPlaces.ForEach(b => { if (a != b) a.AddConnection(b); }));
                // At the foot of the ground door's ladder, a place joined to the top places above the front, so a unit on the
                // top sent down the ladder has a way along places that ends on the ground (where its formation waits).
                TowerPlace("ground door place", root, new Vector3(0f, 0f, def.sizeZ / 2f + 1f));
                Set(tower, "m_midTowerPositionsToConnectToWalls", doorPlaces);
            }
            return DefenceBuilding(root, tower, level, def.type, def.health);
        }

        // A place on the tower's root that the player is not sent to.
        static CharacterWallPosition TowerPlace(string name, GameObject root, Vector3 at)
        {
            GameObject place = Go(name, root, at);
            return Add<CharacterWallPosition>(place, "m_indicator", Add<MeshRenderer>(Go("indicator", place)), "materialCanReach", Mat("Can reach"),
                "materialCanNotReach", Mat("Can not reach"), "m_canBeUsedByPlayer", false, "m_destroyIfOverlap", false);
        }

        // On a tower's level (the one it is built with or one an upgrade swaps in): when the level comes in, its top places
        // are joined both ways to each place on the tower's root (a door place, the ground door place) on the side they
        // stand above.
        sealed class TowerLevelPlaces : MonoBehaviour
        {
            void OnEnable()
            {
                Transform root = GetComponentInParent<Tower>().transform;
                foreach (CharacterWallPosition top in GetComponentsInChildren<CharacterWallPosition>(true))
                {
                    foreach (Transform child in root)
                    {
                        CharacterWallPosition place = child.GetComponent<CharacterWallPosition>();
                        if (place == null || Vector3.Dot(root.InverseTransformPoint(top.position), Vector3.Scale(child.localPosition, new Vector3(1f, 0f, 1f))) <= 0f) continue;
                        place.AddConnection(top);
                        top.AddConnection(place);
                    }
                }
            }
        }

        static GameObject TowerLook(TowerDef def, GameObject level, GameObject nextType)
        {
            Vector3 size = new Vector3(def.sizeX, def.height, def.sizeZ);
            if (def.gate)
            {
                GateLevel gate = DefenceLevel<GateLevel>(level, def.name, def.type, def.level, def.height, def.health, def.wood, def.stone, nextType, size);
                // The graphs avoid the gate's two posts; the passage between them only while the door is shut.
                BoxCollider post = level.transform.Find("graph_obstacle").GetComponent<BoxCollider>();
                post.size = new Vector3(0.5f, def.height, def.sizeZ);
                post.center = new Vector3(0.25f - def.sizeX / 2f, def.height / 2f, 0f);
                GameObject otherPost = Go("other post", post.gameObject);
                otherPost.layer = post.gameObject.layer;
                BoxCollider other = Add<BoxCollider>(otherPost);
                other.size = post.size;
                other.center = new Vector3(-post.center.x, post.center.y, 0f);
                GameObject obstacle = Go("door obstacle", level, false);
                obstacle.layer = Layer(Consts.LAYER_GRAPH_OBSTACLE);
                Add<BoxCollider>(obstacle).size = size;
                // The shut door also stops siege engines: the terrain graph is blocked by the walls layer.
                GameObject doorWall = Go("door wall", obstacle);
                doorWall.layer = Layer(Consts.LAYER_WALLS);
                Add<BoxCollider>(doorWall).size = size;
                GameObject door = Go("door", level);
                Set(gate, "m_doorObstacle", obstacle, "m_gateDoor", Add<WoodenGateDoor>(door, "m_door", Go("leaf", door)),
                    "m_oneSide", Go("one side", level), "m_twoSide", Go("two sides", level, false));
            }
            else
            {
                TowerLevel tower = DefenceLevel<TowerLevel>(level, def.name, def.type, def.level, def.height, def.health, def.wood, def.stone, nextType, size);
                Set(tower, "m_defTop", Go("defence top", level), "m_catapultTop", Go("catapult top", level, false));
                // An open side door opens the landing across the tower at the walls' walk (the graphs avoid the tower below
                // it), whatever side the walls meet; its stairs lead from the landing inside it up to the top.
                BoxCollider body = level.transform.Find("graph_obstacle").GetComponent<BoxCollider>();
                body.size = new Vector3(def.sizeX, TowerDoorHeight - 0.05f, def.sizeZ);
                body.center = new Vector3(0f, body.size.y / 2f, 0f);
                for (int i = 0; i < s_towerSides.Length; i++)
                {
                    GameObject door = Go(s_towerSides[i] + " door", level, false);
                    Vector3 side = Vector3.Scale(s_towerSideOut[i], new Vector3(def.sizeX / 2f, 0f, def.sizeZ / 2f));
                    GameObject landing = Go("landing", door, Vector3.up * TowerDoorHeight);
                    landing.layer = Layer(Consts.LAYER_GRAPH_WALKABLE);
                    Add<BoxCollider>(landing).size = new Vector3(def.sizeX, 0.1f, def.sizeZ);
                    Add<Pathfinding.NodeLink2>(Go("stairs", door, side - s_towerSideOut[i] * TowerDoorDepth + Vector3.up * TowerDoorHeight), "end",
                        Go("stairs top", door, side - s_towerSideOut[i] * 0.75f + Vector3.up * def.height).transform);
                    Set(tower, "m_" + s_towerSides[i] + "Door", List(door), "m_" + s_towerSides[i] + "Wall", List(Go(s_towerSides[i] + " wall", level)));
                }
                GameObject groundDoor = Go("ground door", level, false);
                Set(tower, "m_fDoorGround", List(groundDoor), "m_fWallGround", List(Go("ground wall", level)));
                // The places on the top (CharWallPosOnTower hands them to the tower) on its walk, reached from the ground
                // in front by the ground door's ladder. One held by a unit counts free to an enemy coming up from a place
                // below (OnWallPath.IsOccupied), so it goes on up to fight there.
                BoxCollider top = Add<BoxCollider>(level.transform.Find("graph_walkable").gameObject);
                top.center = new Vector3(0f, def.height, 0f);
                top.size = new Vector3(def.sizeX, 0.1f, def.sizeZ);
                Add<Pathfinding.NodeLink2>(Go("ladder", groundDoor, new Vector3(0f, 0f, def.sizeZ / 2f + 1f)), "end",
                    Go("ladder top", groundDoor, new Vector3(0f, def.height, def.sizeZ / 2f - 0.5f)).transform);
                GameObject places = Go("places", level);
                Add<CharWallPosOnTower>(places, "m_type", CharWallPosOnTower.WallPosType.NO_NEIGHBOUR);
                foreach (Vector2 at in new[] { new Vector2(-1f, 1f), new Vector2(1f, 1f), new Vector2(1f, -1f), new Vector2(-1f, -1f) })
                {
                    GameObject place = Go("top place", places, new Vector3(at.x * (def.sizeX / 2f - 0.6f), def.height, at.y * (def.sizeZ / 2f - 0.6f)));
                    Add<CharacterWallPosition>(place, "m_indicator", Add<MeshRenderer>(Go("indicator", place)), "materialCanReach", Mat("Can reach"),
                        "materialCanNotReach", Mat("Can not reach"), "isOnTopOfTower", true, "m_destroyIfOverlap", false, "m_canOccupyIfGoUp", true);
                }
                Add<TowerLevelPlaces>(level);
            }
            return level;
        }

        static GameObject WallPart(string name, float length)
        {
            GameObject g = Prefab(name);
            Add<MeshRenderer>(g).sharedMaterial = Mat(name);
            Add<WallElement>(g, "m_length", length);
            return g;
        }
    }
}
