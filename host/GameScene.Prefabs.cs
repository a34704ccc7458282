/*
 * Builds, once at start, the prefab GameObjects and assets the game scene uses, and keeps them in
 * static fields so later scene loads reuse them. BuildAssets is the entry point. It first makes
 * the shared pieces (audio, effects, torch, forest, trees, arrows), then calls the agent,
 * resource, building, cell and defence builders in a fixed order. Last, it registers data files
 * from the Data folder beside the assembly as named Engine resources. Components are attached with
 * their fields given as name/value pairs after the component.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GPUInstancer;
using Pathfinding;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    // Prefab assets and the Resources the game loads, built once per start (they outlive scene loads).
    public static partial class GameScene
    {
        /// <summary>
        /// Resolves the file under the Data folder next to the assembly holding GameScene, so the
        /// lookup does not depend on the working directory.
        /// </summary>
        static string DataPath(string file) { return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(GameScene).Assembly.Location), "Data", file); }

        static GameObject s_cellPrefab, s_cylinderPrefab, s_torchPrefab, s_forestPrefab, s_heightRemoverPrefab, s_gatePlacePrefab;
        static GameObject s_startUnitPrefab, s_formationPrefab, s_workerPrefab, s_workerCartPrefab, s_ruinsPrefab, s_fxPrefab, s_audioSourcePrefab;
        static List<GameObject> s_agentPrefabs, s_towerSiegePrefabs;
        static List<GPUInstancerPrefab> s_treePrefabs;
        static Texture2D s_noiseTexture, s_treesDensity;
        static SimpleAudioEvent s_silence;
        static List<SimpleFX> s_fx;

        /// <summary>
        /// Cache of condition assets keyed by field name; BuildAssets clears it so each build makes
        /// fresh assets instead of reusing old ones.
        /// </summary>
        static readonly Dictionary<string, Condition> s_conditions = new Dictionary<string, Condition>();

        // The condition assets the scene's Conditions groups point to, one per field name.
        static Condition ConditionAsset(string field)
        {
            Condition c;
            // The asset name is the field name without its first two characters, so "m_Win" asks
            // for asset "Win"; later calls with the same field get the cached asset. A field name
            // shorter than two characters makes Substring throw.
            if (!s_conditions.TryGetValue(field, out c)) s_conditions[field] = c = Asset<Condition>(field.Substring(2));
            return c;
        }

        static void BuildAssets()
        {
            s_conditions.Clear();
            // Volume and pitch ranges of 1 to 1 make every play of the silent event identical.
            s_silence = Asset<SimpleAudioEvent>("Silence", "volume", Range(1f, 1f), "pitch", Range(1f, 1f));
            s_noiseTexture = Tex(64, 64, Color.black);
            s_audioSourcePrefab = Prefab("SFX audio source");
            Add<SFXAudioSource>(s_audioSourcePrefab, "m_audioSource", Add<AudioSource>(s_audioSourcePrefab));
            s_ruinsPrefab = Prefab("Ruins");
            s_fxPrefab = Prefab("FX");
            s_fx = new List<SimpleFX>();
            // Makes one prefab per FX_TYPE value in enum order, so s_fx holds exactly one SimpleFX
            // for each type.
            foreach (FX_TYPE type in Enum.GetValues(typeof(FX_TYPE)))
            {
                GameObject fx = Prefab(type.ToString());
                ParticleSystem particles = Add<ParticleSystem>(fx);
                ParticleSystem.MainModule main = particles.main;
                // Only the building fire and the endless heal repeat, and every other effect plays
                // once. main is a struct, but Unity's module structs write through to the particle
                // system, so this sets loop on the prefab.
                main.loop = type == FX_TYPE.BUILDING_FIRE || type == FX_TYPE.INFINITE_HEAL;
                Add<DestroyWhepPSStoped>(fx, "m_particles", List(particles));
                s_fx.Add(Add<SimpleFX>(fx, "m_fxType", type));
            }
            s_cylinderPrefab = Prefab("Cylinder");
            Add<MeshRenderer>(s_cylinderPrefab);
            Go("part", s_cylinderPrefab, false);
            s_torchPrefab = Prefab("Torch");
            // The torch colours are two-key gradients at times 0 and 1: normal goes from warm
            // yellow to orange, attack goes from red to dark red, and alpha falls from 1 to 0.
            Add<Torch>(s_torchPrefab, "m_partSystem", Add<ParticleSystem>(Go("fire", s_torchPrefab)),
                "m_normalColor", List(new Color(1f, 0.8f, 0.3f), new Color(1f, 0.4f, 0.1f)), "m_attackColor", List(new Color(1f, 0.2f, 0.1f), new Color(0.6f, 0f, 0f)),
                "m_colorTime", List(0f, 1f), "m_alpha", List(1f, 0f), "m_alphaTime", List(0f, 1f));
            s_heightRemoverPrefab = Prefab("Height remover");
            s_gatePlacePrefab = Prefab("Gate place");
            Add<GatePoint>(s_gatePlacePrefab);
            s_forestPrefab = Prefab("Forest");
            GameObject treeUnderBuilding = Prefab("Tree under building");
            Add<MeshRenderer>(treeUnderBuilding);
            Add<Forest>(s_forestPrefab, "m_treeUnderBuilding_prefabs", List(treeUnderBuilding));
            s_treePrefabs = new List<GPUInstancerPrefab>();
            GameObject tree = Prefab("Tree");
            // The tree and its prototype refer to each other, so the tree GameObject must exist
            // before the prototype asset that names it.
            s_treePrefabs.Add(Add<GPUInstancerPrefab>(tree, "prefabPrototype", Asset<GPUInstancerPrefabPrototype>("Tree prototype", "prefabObject", tree)));
            s_agentPrefabs = new List<GameObject>();
            s_arrowPrefab = Prefab("Arrow");
            s_towerSiegePrefabs = new List<GameObject>();
            s_nearPositionPrefab = Prefab("Near building position");
            Add<NearBuildingPosition>(s_nearPositionPrefab);
            // Keep this call order, because each builder may read prefabs stored before it. For
            // example, BuildCellPrefab uses s_spawnEffectPrefab, which it does not set itself.
            BuildAgentAssets();
            BuildResourceAssets();
            BuildBuildingAssets();
            BuildCellPrefab();
            BuildDefenceAssets();

            // ReadAllText throws if a data file is absent, so a missing file stops the build here,
            // after all prefabs are made.
            Engine.RegisterResource("xmlLocalization", new TextAsset(File.ReadAllText(DataPath("xmlLocalization.xml"))));
            // The main menu's backdrop: a save of a started town (Map loads it when the menu opens).
            Engine.RegisterResource("Main menu save/mm", new TextAsset(File.ReadAllText(DataPath("Main menu save/mm.json"))));
            // The voronoi and terrain parts are binary, so they are read as bytes and not as text.
            Engine.RegisterResource("Main menu save/mm_voronoi", new TextAsset(File.ReadAllBytes(DataPath("Main menu save/mm_voronoi.bytes"))));
            Engine.RegisterResource("Main menu save/mm_terrain", new TextAsset(File.ReadAllBytes(DataPath("Main menu save/mm_terrain.bytes"))));
        }

        static void BuildCellPrefab()
        {
            GameObject cell = Prefab("Cell");
            // Three children, each with a MeshFilter and a MeshRenderer, for the outside, inside
            // and selection views of the cell.
            MeshRenderer outside = CellMesh(cell, "outsideMesh"), inside = CellMesh(cell, "insideMesh"), selection = CellMesh(cell, "selectionMesh");
            GameObject towerPoint = Prefab("Tower point");
            // The tower point starts with its renderer off. Its checker child reports overlapping
            // buildings, and the two materials give the free look and the overlapped look.
            Add<MeshRenderer>(towerPoint).enabled = false;
            CollisionChecker(towerPoint);
            Add<TowerPoint>(towerPoint, "m_defaultMaterial", Mat("Tower point"), "m_overlapMaterial", Mat("Tower point overlap"));
            GameObject segment = Prefab("Wall segment collider");
            segment.layer = Layer(Consts.LAYER_WALLS);
            BoxCollider segmentBox = Add<BoxCollider>(segment);
            segmentBox.isTrigger = true;
            // With the default unit size, a center at y 0.5 puts the box's base on the segment's
            // origin.
            segmentBox.center = new Vector3(0f, 0.5f, 0f);
            GameObject cylinder = Prefab("Wall cylinder collider");
            Add<CapsuleCollider>(cylinder);
            Go("part", cylinder, false);
            // Each holder passed here is a new child of the cell, so the one prefab carries its
            // meshes, holders and collider templates together.
            Add<MapCell>(cell, "m_wallSegmentColliderPrefab", Add<WallSegmentCollider>(segment), "m_outsideMeshRenderer", outside, "m_insideMeshRenderer", inside, "m_selectionMeshRenderer", selection,
                "m_grassFilter_mat", Mat("Grass filter"), "m_resourceHighlight_mat", Mat("Resource highlight"),
                "m_terrainEditorSetHeightEmpty_mat", Mat("Terrain height"), "m_towerPoint_prefab", towerPoint,
                "m_neutralsBonus_prefab", NeutralsBonusPrefab(), "m_towerPointsHolder", Go("Tower points", cell).transform,
                "m_wallSegmentCollidersHolder", Go("Wall colliders", cell).transform, "m_physHolder", Go("Walls", cell).transform,
                "m_wallCylinderColliderPrefab", cylinder, "m_checkTransform", Go("Check", cell).transform,
                "m_ghostMaterial", Mat("Ghost"));
            Add<Seeker>(cell);
            Add<PathToPlayerArea>(cell);
            Add<CellUnderAttack>(cell, "m_enemySpawnEffect", s_spawnEffectPrefab);
            Add<CellLevelModifier>(cell);
            Add<CellMoodModifier>(cell, "m_moodType", MoodType.CELL);
            // Assigned last, so s_cellPrefab is set only once the cell has all its components.
            s_cellPrefab = cell;
        }

        // The floating "+300 gold" a cleared wolf camp leaves; its Start pays the bonus.
        static GameObject NeutralsBonusPrefab()
        {
            GameObject g = Prefab("Neutrals bonus");
            Add<NeutralClearBonus>(g, "m_text", Add<TMPro.TextMeshPro>(Go("text", g)));
            return g;
        }

        // A trigger that lists the buildings it overlaps (a kinematic body, so it gets trigger messages).
        static BuildingCollisionChecker CollisionChecker(GameObject parent, float size = 1f)
        {
            GameObject g = Go("Collision checker", parent);
            g.layer = Layer(Consts.LAYER_ONLY_BUILDINGS_COLLISIONS);
            BoxCollider box = Add<BoxCollider>(g);
            box.isTrigger = true;
            // Width and depth follow size and height is fixed at 2. With the default center, the
            // box spans from 1 below to 1 above the checker's origin.
            box.size = new Vector3(size, 2f, size);
            Add<Rigidbody>(g).isKinematic = true;
            return Add<BuildingCollisionChecker>(g);
        }

        static MeshRenderer CellMesh(GameObject cell, string name)
        {
            GameObject g = Go(name, cell);
            Add<MeshFilter>(g);
            return Add<MeshRenderer>(g);
        }

        static GameObject SaveItemTemplate()
        {
            GameObject g = Prefab("Save item");
            // The RectTransform goes on first so the item has a 400 by 40 UI size before the other
            // components are added.
            g.AddComponent<RectTransform>().sizeDelta = new Vector2(400f, 40f);
            SaveItem item = Add<SaveItem>(g, "m_text", Text(g, "Name"));
            // A persistent listener is stored on the button, so the prefab and every copy call the
            // item's OnClick when clicked.
            Engine.AddPersistentListener(Add<Button>(g).onClick, item, "OnClick");
            return g;
        }

        static SphereCollider Sphere(GameObject g, float radius, bool trigger = true)
        {
            // A trigger by default; pass false to get a solid collider.
            SphereCollider c = Add<SphereCollider>(g);
            c.radius = radius;
            c.isTrigger = trigger;
            return c;
        }
    }
}
