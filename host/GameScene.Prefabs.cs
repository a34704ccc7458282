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
        static string DataPath(string file) { return Path.Combine(Path.GetDirectoryName(typeof(GameScene).Assembly.Location), "Data", file); }

        static GameObject s_cellPrefab, s_cylinderPrefab, s_torchPrefab, s_forestPrefab, s_heightRemoverPrefab, s_gatePlacePrefab;
        static GameObject s_formationPrefab, s_workerPrefab, s_workerCartPrefab, s_ruinsPrefab, s_fxPrefab, s_audioSourcePrefab;
        static List<GameObject> s_agentPrefabs, s_towerSiegePrefabs;
        static List<GPUInstancerPrefab> s_treePrefabs;
        static Texture2D s_noiseTexture, s_treesDensity;
        static SimpleAudioEvent s_silence;

        static void BuildAssets()
        {
            s_silence = Asset<SimpleAudioEvent>("Silence", "volume", Range(1f, 1f), "pitch", Range(1f, 1f));
            s_noiseTexture = Tex(64, 64, Color.black);
            s_treesDensity = Tex(64, 64, Color.black);
            s_audioSourcePrefab = Prefab("SFX audio source");
            Add<AudioSource>(s_audioSourcePrefab);
            s_ruinsPrefab = Prefab("Ruins");
            s_fxPrefab = Prefab("FX");
            s_cylinderPrefab = Prefab("Cylinder");
            Add<MeshRenderer>(s_cylinderPrefab);
            s_torchPrefab = Prefab("Torch");
            s_heightRemoverPrefab = Prefab("Height remover");
            s_gatePlacePrefab = Prefab("Gate place");
            Add<GatePoint>(s_gatePlacePrefab);
            s_forestPrefab = Prefab("Forest");
            Add<Forest>(s_forestPrefab, "m_type", ResourceType.TREE);
            s_treePrefabs = new List<GPUInstancerPrefab>();
            GameObject tree = Prefab("Tree");
            s_treePrefabs.Add(Add<GPUInstancerPrefab>(tree, "prefabPrototype", Asset<GPUInstancerPrefabPrototype>("Tree prototype", "prefabObject", tree)));
            s_formationPrefab = Prefab("Formation");
            s_agentPrefabs = new List<GameObject>();
            s_towerSiegePrefabs = new List<GameObject>();
            BuildCellPrefab();

            Engine.RegisterResource("xmlLocalization", new TextAsset(File.ReadAllText(DataPath("xmlLocalization.xml"))));
        }

        static void BuildCellPrefab()
        {
            GameObject cell = Prefab("Cell");
            MeshRenderer outside = CellMesh(cell, "outsideMesh"), inside = CellMesh(cell, "insideMesh"), selection = CellMesh(cell, "selectionMesh");
            GameObject towerPoint = Prefab("Tower point");
            Add<TowerPoint>(towerPoint, "m_defaultMaterial", Mat("Tower point"), "m_overlapMaterial", Mat("Tower point overlap"));
            Add<MapCell>(cell, "m_outsideMeshRenderer", outside, "m_insideMeshRenderer", inside, "m_selectionMeshRenderer", selection,
                "m_grassFilter_mat", Mat("Grass filter"), "m_resourceHighlight_mat", Mat("Resource highlight"),
                "m_terrainEditorSetHeightEmpty_mat", Mat("Terrain height"), "m_towerPoint_prefab", towerPoint,
                "m_neutralsBonus_prefab", Prefab("Neutrals bonus"), "m_towerPointsHolder", Go("Tower points", cell).transform,
                "m_wallSegmentCollidersHolder", Go("Wall colliders", cell).transform, "m_physHolder", Go("Walls", cell).transform,
                "m_wallCylinderColliderPrefab", Prefab("Wall cylinder collider"), "m_checkTransform", Go("Check", cell).transform,
                "m_ghostMaterial", Mat("Ghost"));
            Add<Seeker>(cell);
            Add<PathToPlayerArea>(cell);
            s_cellPrefab = cell;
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
            g.AddComponent<RectTransform>().sizeDelta = new Vector2(400f, 40f);
            SaveItem item = Add<SaveItem>(g, "m_text", Text(g, "Name"));
            Engine.AddPersistentListener(Add<Button>(g).onClick, item, "OnClick");
            return g;
        }

        static void SetResourcePrefabs(ResourcesSpawner spawner)
        {
        }

        static void SetSpawnSettings(ResourcesSpawnerSettingsLibrary library)
        {
            ResourcesSpawnerSettings resources = Asset<ResourcesSpawnerSettings>("Resources");
            NeutralsSpawnSettings neutrals = Asset<NeutralsSpawnSettings>("Neutrals");
            Set(library, "m_sparseResources", resources, "m_standardResources", resources, "m_abundandResources", resources, "m_demoResources", resources,
                "m_noNeutrals", neutrals, "m_standardNeutrals", neutrals, "m_alotNeutrals", neutrals, "m_demoNeutrals", neutrals);
        }
    }
}
