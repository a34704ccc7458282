/*
 * Builds the game world at run time and parents its objects under the given roots. BuildWorld adds
 * the core managers, then calls steps for the camera, terrain, map generation, terrain render
 * cameras, A* graphs, trees, ambient dressing and the remaining managers. The steps hand objects
 * to each other through the static fields, so their order matters. BuildCamera sets the holder
 * that BuildTerrain links. BuildTerrain makes the terrain and its shared render texture, which map
 * generation and the terrain cameras then use. BuildWorldLinks can run only once these fields and
 * the GUI's fields all exist. LatticeNoise makes the grey textures behind the hill types and the
 * grass density.
 */
using System.Collections.Generic;
using GPUInstancer;
using GPUInstancer.CrowdAnimations;
using UnityEngine.UI;
using Pathfinding;
using UnityEngine;
using UnityEngine.AzureSky;

namespace Host
{
    // The world half of the scene: managers, camera, terrain, map generation, render-texture cameras, A* graphs.
    public static partial class GameScene
    {
        /// <summary>
        /// Side of the square map in world units; the camera holder, Voronoi, terrain cameras,
        /// graphs and ambient objects are all centred on (MapSize / 2, MapSize / 2), which is (120,
        /// 120).
        /// </summary>
        const float MapSize = 240f;
        /// <summary>
        /// Unity heightmaps take a power of two plus one, so 257 gives 256 intervals, about 0.94
        /// world units each over 240. RenderTex makes its textures 256 wide to match that interval
        /// count.
        /// </summary>
        const int HeightmapResolution = 257;
        // The height, in world units, the blank render-texture cameras leave on the flat terrain.
        const float GroundHeight = 6f;

        /// <summary>
        /// Static state shared between the build steps: each is set by the step that creates it and
        /// read by later steps or by BuildWorldLinks, so a step run out of order would read null.
        /// </summary>
        static Map s_map;
        static Game s_game;
        static Terrain s_terrain;
        static Camera s_camera;
        static SunAndMoon s_sunAndMoon;
        static SelectionManager s_selection;
        static BuildingRotationIndicator s_rotationIndicator;

        static void BuildWorld(GameObject game, GameObject map, List<GameObject> roots)
        {
            // s_game is kept because BuildTrees and BuildWorldLinks later fill its manager, camera
            // and GUI references.
            s_game = Add<Game>(game, "m_stunCirclePrefab", Prefab("Stun circle"));
            Add<FormationManager>(game, "m_formationPrefab", s_formationPrefab);
            s_map = Add<Map>(map);
            GameObject capturedArea = Go("capturedArea", map);
            Add<MeshFilter>(capturedArea);
            Add<MeshRenderer>(capturedArea);
            CapturedArea captured = Add<CapturedArea>(capturedArea);
            Conditions conditions = Add<Conditions>(Root("Conditions", roots));
            // Fills every Condition-typed field inside each public field of Conditions with the
            // asset named after that field. It walks two levels: the outer fields are groups, and
            // their own Condition fields get the values. Fields of any other type are left alone.
            foreach (System.Reflection.FieldInfo group in typeof(Conditions).GetFields())
            {
                object value = group.GetValue(conditions);
                foreach (System.Reflection.FieldInfo f in group.FieldType.GetFields())
                {
                    if (f.FieldType == typeof(Condition)) f.SetValue(value, ConditionAsset(f.Name));
                }
            }

            GameObject enemies = Root("EnemyManager", roots);
            Add<EnemyManager>(enemies,
                "m_enemyDirrection", Go("Enemy direction", enemies, false),
                "m_helperTransform", Go("Enemy helper", enemies).transform, "m_targetForAttack", Go("Target for attack", enemies),
                "m_borderFogMaterial", Mat("Border fog"), "m_spawnEnemy", true, "m_armySpeedWithSiege", 2f, "m_linesData", s_enemyLines, "m_enemyRules", s_enemyRules, "m_enemyAgents", s_enemyPrefabs);
            BuildHiddenSiegeAgents(enemies);
            GameObject animationEvents = Root("AnimationEvents", roots);
            Add<AnimationEvents>(animationEvents);
            SetCrowdEvents(animationEvents);
            GameObject buildingManager = Root("BuildingManager", roots);
            Add<BuildingManager>(buildingManager);
            Add<BuildingLevelManager>(buildingManager);
            GameObject workerManager = Root("WorkerManager", roots);
            Add<WorkerManager>(workerManager, "m_startWorkerCount", 5, "m_workerPref", s_workerPrefab, "m_workerCartPref", s_workerCartPrefab);
            GameObject queues = Go("Queues", workerManager);
            // This seeker searches only the layered grid graph, which BuildPathfinding adds as
            // graph 0.
            Add<Pathfinding.Seeker>(queues).graphMask = Consts.LAYERED_GRID_GRAPH;
            Add<BuildingsRecruitQueue>(queues);
            Add<BuildingsBuildQueue>(queues);
            Add<BuildingsRepairQueue>(queues);
            Add<ResourceManager>(Root("ResourceManager", roots));
            GameObject taxes = Root("TaxManager", roots);
            Add<TaxManagerResourceModifier>(taxes, "m_resourceType", ResourceType.GOLD, "m_sourceCatergory", ResourceSourceCategory.GENERAL);
            // Four tax levels, from none to max: the tax rises 0, 0.5, 1, 2 and the mood penalty
            // rises 0, 0.2, 0.5, 1 alongside it, one entry per TaxType in ascending order.
            Add<TaxManager>(taxes, "m_taxes", List(
                New<Tax>("m_taxType", TaxType.NONE, "m_localizedId", "none_tax_info", "m_tax", 0f, "m_moodPenalty", 0f),
                New<Tax>("m_taxType", TaxType.MIN, "m_localizedId", "min_tax_info", "m_tax", 0.5f, "m_moodPenalty", 0.2f),
                New<Tax>("m_taxType", TaxType.MID, "m_localizedId", "mid_tax_info", "m_tax", 1f, "m_moodPenalty", 0.5f),
                New<Tax>("m_taxType", TaxType.MAX, "m_localizedId", "max_tax_info", "m_tax", 2f, "m_moodPenalty", 1f)));

            GameObject sun = Root("SunAndMoon", roots);
            // The time controller is added to the same object and passed straight in, so
            // SunAndMoon drives that instance.
            s_sunAndMoon = Add<SunAndMoon>(sun, "m_azureTimeController", Add<AzureTimeController>(sun),
                "m_waterMaterial", Mat("Water"), "m_waterFoamMaterial", Mat("Water foam"),
                "m_houseMaterial", Mat("House"), "m_cellAreaMaterial", Mat("Cell area"));
            Add<DayNightPostProcessBlender>(Root("PostProcessBlender", roots), "nightPosition", new Vector3(0f, 0f, 1f));
            Add<AttackArrow>(Root("AttackArrow", roots));

            GameObject rotation = Root("Rotation indicator", roots);
            s_rotationIndicator = Add<BuildingRotationIndicator>(rotation, "m_circle", Go("circle", rotation).transform, "m_arrow", Go("arrow", rotation).transform);
            // The order below is required. BuildCamera sets s_cameraHolder for BuildTerrain.
            // BuildTerrain sets s_terrain and s_modifiedTerrainTexture for map generation, the
            // terrain cameras, the trees and the canes. BuildManagers sets s_selection for
            // BuildWorldLinks.
            BuildCamera(roots);
            BuildTerrain(roots);
            BuildMapGeneration(map, captured, roots);
            BuildTerrainCams(roots);
            BuildPathfinding(roots);
            BuildTrees(roots);
            BuildAmbient(roots);
            BuildManagers(roots);
            GameObject icons = Root("IconRenderer", roots);
            // The icon rig sits 500 units below the map, so whatever it lights and films stays out
            // of the main view. Its camera is disabled and therefore draws nothing on its own each
            // frame.
            icons.transform.position = new Vector3(0f, -500f, 0f);
            GameObject iconCam = Go("Icon camera", icons);
            Camera iconCamera = Add<Camera>(iconCam);
            iconCamera.enabled = false;
            Add<IconRenderer>(icons, "m_camera", iconCamera, "m_light", Go("Icon light", icons).transform);
        }

        static void BuildCamera(List<GameObject> roots)
        {
            GameObject holder = Root("CameraHolder", roots);
            // The holder sits at the map centre, (120, 6, 120), on the flat ground height.
            holder.transform.position = new Vector3(MapSize / 2f, GroundHeight, MapSize / 2f);
            GameObject target = Go("Target", holder);
            // The camera is offset 20 up and 15 back from the holder and then turned to the target
            // at the holder's origin. It therefore looks down at about atan(20 / 15) ≈ 53 degrees.
            GameObject cam = Go("Camera", holder, new Vector3(0f, 20f, -15f));
            cam.tag = "MainCamera";
            s_camera = Add<Camera>(cam);
            s_camera.farClipPlane = 1000f;
            cam.transform.LookAt(target.transform);
            MyScannerEffect scanner = Add<MyScannerEffect>(cam, "material", Mat("Scanner"), "scanerCenter", target.transform);
            // Unity runs a camera's image effects in the order their components are added: ambient
            // occlusion, bloom, antialiasing, then the outline combiner.
            Add<UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion>(cam);
            Add<UnityStandardAssets.ImageEffects.Bloom>(cam);
            Add<UnityStandardAssets.ImageEffects.Antialiasing>(cam);
            // One outline material instance goes both to the image effect and to MyCamera, so
            // changes made through either show in the other.
            Material outline = Mat("Outline combiner");
            Add<SingleMaterialImageEffect>(cam, "m_material", outline);
            Add<MyCamera>(cam, "m_scannerEffect", scanner, "m_outlineCombinerMaterial", outline);
            Add<CameraHolder>(holder, "m_target", target.transform, "m_cam", cam.transform);
            // s_cameraHolder is only set here, at the end; BuildTerrain reads its CameraHolder
            // component, so it must run after this.
            s_cameraHolder = holder;
        }

        static GameObject s_cameraHolder;

        static void BuildTerrain(List<GameObject> roots)
        {
            GameObject terrain = Root("Terrain", roots);
            terrain.layer = Layer(Consts.LAYER_FLOOR);
            terrain.tag = Consts.TAG_GROUND;
            s_terrain = Add<Terrain>(terrain);
            // The terrain starts flat at GroundHeight; MapHillsCreator and TerrainEditor reshape
            // it later.
            s_terrain.terrainData = FlatTerrainData(GroundHeight);
            TerrainCollider collider = Add<TerrainCollider>(terrain);
            collider.terrainData = s_terrain.terrainData;
            // The same render texture is later given to ModifiedTerrainCam as its target. That
            // camera writes the terrain heights and TerrainEditor reads them back from it, so the
            // texture must exist before BuildTerrainCams.
            Add<TerrainEditor>(terrain, "m_renderTextureToUpdateFrom", s_modifiedTerrainTexture = RenderTex());
            Add<TerrainSaver>(terrain);

            GameObject water = Root("Water", roots);
            // The water is a second flat terrain at height 0, below the ground at 6. It is handed
            // to CameraHolder alongside the land terrain.
            Add<Terrain>(water).terrainData = FlatTerrainData(0f);
            Set(s_cameraHolder.GetComponent<CameraHolder>(), "m_terrain", s_terrain, "m_waterTerrain", water.GetComponent<Terrain>());
        }

        static RenderTexture s_modifiedTerrainTexture;

        /// <summary>
        /// Heights are normalised to the 100-unit terrain height set just below. For a height of 6
        /// every sample is 6 / 100 = 0.06, and for the water, 0 gives 0.
        /// </summary>
        static TerrainData FlatTerrainData(float height)
        {
            TerrainData data = new TerrainData();
            data.heightmapResolution = HeightmapResolution;
            data.size = new Vector3(MapSize, 100f, MapSize);
            float[,] heights = new float[HeightmapResolution, HeightmapResolution];
            for (int y = 0; y < HeightmapResolution; y++)
            {
                for (int x = 0; x < HeightmapResolution; x++) heights[y, x] = height / 100f;
            }
            // SetHeights takes the array as [y, x] from corner (0, 0), which is why the loops fill
            // heights[y, x].
            data.SetHeights(0, 0, heights);
            return data;
        }

        /// <summary>
        /// 256 by 256 with no depth buffer, one texel per heightmap interval.
        /// </summary>
        static RenderTexture RenderTex() { return new RenderTexture(HeightmapResolution - 1, HeightmapResolution - 1, 0); }

        static void BuildMapGeneration(GameObject map, CapturedArea captured, List<GameObject> roots)
        {
            GameObject voronoiGo = Root("Voronoi", roots);
            Voronoi voronoi = Add<Voronoi>(voronoiGo, "m_mergeDistance", 2.5f);
            // Voronoi is centred on the map at height 0, and its "points" child is created
            // inactive.
            voronoiGo.transform.position = new Vector3(MapSize / 2f, 0f, MapSize / 2f);
            Go("points", voronoiGo, false);
            Set(captured, "m_terrain", s_terrain);

            GameObject hills = Root("MapHillsCreator", roots);
            Material helper = Mat("Hills helper");
            helper.SetTexture("_MainTex", s_noiseTexture);
            MapHillsCreator hillsCreator = Add<MapHillsCreator>(hills, "m_terrainEditor", s_terrain.GetComponent<TerrainEditor>(), "m_map", s_map,
                "m_helperMaterial", helper, "m_terrainEditorHeightRemover_prefab", s_heightRemoverPrefab, "m_removers", Go("Removers", hills).transform);
            // Each creator gets its smooth-edge ratios drawn from 0.2 to 0.4.
            hillsCreator.m_highGroundSmoothEdgeRatio = Range(0.2f, 0.4f);
            hillsCreator.m_lowGroundSmoothEdgeRatio = Range(0.2f, 0.4f);
            // Each map type its own noise and bands. The creator reads the red channel as linear (a grey of 0.5 reads
            // about 0.21): the castle types lift a disc around the centre cell above the top edge, small hills cut a fine
            // lattice, big hills a coarse one, fractal sums two (its edges are drawn at random under 0.31), and flatland
            // puts every texel in the lowest band.
            Texture2D fine = LatticeNoise(64, 12, 5, null);
            MapHillsCreatorSettingsLibrary hillsLibrary = Add<MapHillsCreatorSettingsLibrary>(hills, "m_mapHillsCreator", hillsCreator,
                "m_castleOnASmallHill", HillSettings("Castle on a small hill", CentreHill(6f), 0.3f, 0.6f),
                "m_castleOnABigHill", HillSettings("Castle on a big hill", CentreHill(14f), 0.3f, 0.6f),
                "m_smallHills", HillSettings("Small hills", fine, 0.2f, 0.4f),
                "m_bigHills", HillSettings("Big hills", LatticeNoise(64, 3, 11, null), 0.2f, 0.4f),
                "m_fractal", HillSettings("Fractal", LatticeNoise(64, 3, 17, (x, y, v) => (v + fine.GetPixel(x, y).r) * 0.5f), 0f, 0f),
                "m_flatland", HillSettings("Flatland", LatticeNoise(64, 5, 3, null), 1f, 1f));

            GameObject spawnerGo = Root("ResourcesSpawner", roots);
            ResourcesSpawner spawner = Add<ResourcesSpawner>(spawnerGo);
            SetResourcePrefabs(spawner);
            ResourcesSpawnerSettingsLibrary resourcesLibrary = Add<ResourcesSpawnerSettingsLibrary>(spawnerGo, "m_resourcesSpawner", spawner);
            SetSpawnSettings(resourcesLibrary);

            Add<GatePointsManger>(Root("GatePointsManger", roots), "m_gatePlacePrefab", s_gatePlacePrefab, "m_map", s_map);
            Add<CellGraphCreater>(Root("CellGraphCreater", roots));

            // The map is wired last, because it needs every generator and library created above.
            Set(s_map, "m_voronoi", voronoi, "m_terrain", s_terrain, "m_capturedArea", captured, "m_cellPrefab", s_cellPrefab,
                "m_hillsCreator", hillsCreator, "m_hillsSettings", hillsLibrary, "m_resourcesSpawner", spawner, "m_resourcesSettings", resourcesLibrary,
                "m_cylinderPrefab", s_cylinderPrefab, "m_torchPrefab", s_torchPrefab, "m_forestPrefab", s_forestPrefab, "m_agentPrefabs", s_agentPrefabs);
        }

        static List<MapHillsCreatorSettings> HillSettings(string name, Texture2D noise, float edge1, float edge2)
        {
            // Each map type's settings hold one asset with tiling 1; edge1 and edge2 are the band
            // edges passed in.
            return List(Asset<MapHillsCreatorSettings>(name, "m_noiseTexture", noise, "tiling", 1f, "edge1", edge1, "edge2", edge2));
        }

        // The lattice noise with a disc of full height, radius in texels, around the centre (the centre cell's texel).
        static Texture2D CentreHill(float radius)
        {
            // The 64-texel texture's centre is texel (32, 32). A texel lies inside the disc when
            // its squared distance is below radius squared, and then it takes 1. Every other texel
            // takes the noise scaled by 0.7, so it stays at or below 0.7. For radius 6, texel (36,
            // 35) has 16 + 9 = 25 < 36, so it is inside.
            return LatticeNoise(64, 5, 3, (x, y, v) => (x - 32) * (x - 32) + (y - 32) * (y - 32) < radius * radius ? 1f : v * 0.7f);
        }

        // Smooth grey noise: random values on a (cells + 1)² lattice, bilinear between them; shape, if given, turns
        // each texel's (x, y, noise) into its value.
        static Texture2D LatticeNoise(int size, int cells, int seed, System.Func<int, int, float, float> shape)
        {
            // A fixed seed gives the same lattice every run. Calls with equal size, cells and
            // seed, such as flatland, CentreHill and the grass map, therefore share the same base
            // noise.
            System.Random random = new System.Random(seed);
            float[,] grid = new float[cells + 1, cells + 1];
            for (int y = 0; y <= cells; y++)
            {
                for (int x = 0; x <= cells; x++) grid[y, x] = (float)random.NextDouble();
            }
            Color[] pixels = new Color[size * size];
            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < size; x++)
                {
                    // Each texel is mapped onto the lattice so that the first and last texels land
                    // on its first and last points. With size 64 and cells 5, texel 32 gives gx =
                    // 32 * 5 / 63 ≈ 2.54, so x0 = 2 and the blend weight is 0.54.
                    float gx = x * (float)cells / (size - 1), gy = y * (float)cells / (size - 1);
                    // The clamp keeps x0 + 1 inside the lattice at the far edge. Texel 63 gives gx
                    // = 5, so x0 becomes 4 with weight 1 and reads point 5; without the clamp it
                    // would read point 6, past the end of the array.
                    int x0 = System.Math.Min((int)gx, cells - 1), y0 = System.Math.Min((int)gy, cells - 1);
                    float v = Mathf.Lerp(Mathf.Lerp(grid[y0, x0], grid[y0, x0 + 1], gx - x0), Mathf.Lerp(grid[y0 + 1, x0], grid[y0 + 1, x0 + 1], gx - x0), gy - y0);
                    if (shape != null) v = shape(x, y, v);
                    // The grey goes into all three colour channels at full alpha; the hills
                    // creator reads the red one.
                    pixels[y * size + x] = new Color(v, v, v, 1f);
                }
            }
            Texture2D t = new Texture2D(size, size);
            t.SetPixels(pixels);
            t.Apply();
            return t;
        }

        // The orthographic cameras that film the terrain into render textures. Nothing is drawn here, so each
        // leaves its clear colour: height cameras clear to the flat ground height (red = height / terrain height).
        static void BuildTerrainCams(List<GameObject> roots)
        {
            // GroundHeight / 100 gives 0.06, the same normalised height FlatTerrainData writes. An
            // empty height render therefore reads as the flat ground.
            Color ground = new Color(GroundHeight / 100f, 0f, 0f, 1f);
            TerrainCam<InitialCellsHeightCam>("InitialCellsHeightCam", roots, ground, RenderTex());
            TerrainCam<InitialTerrainHeightCam>("InitialTerrainHeightCam", roots, ground, RenderTex());
            TerrainCam<InitialTerrainHeightNoWaterCam>("InitialTerrainHeightNoWaterCam", roots, ground, RenderTex());
            TerrainCam<InitialWaterHeightCam>("InitialWaterHeightCam", roots, Color.clear, RenderTex());
            // This camera renders into the texture TerrainEditor already reads, rather than into a
            // new one.
            TerrainCam<ModifiedTerrainCam>("ModifiedTerrainCam", roots, ground, s_modifiedTerrainTexture);
            TerrainCam<TerrainHeightWithSlopesCam>("TerrainHeightWithSlopesCam", roots, ground, RenderTex());
            TerrainCam<TerrainEditorsCam>("TerrainEditorsCam", roots, Color.clear, RenderTex());
            TerrainCam<GrassMaskCam>("GrassMaskCam", roots, Color.clear, RenderTex());
            GameObject hillMap = TerrainCam<TerrainHillMapCam>("TerrainHillMapCam", roots, Color.clear, RenderTex());
            // The hill map wrapper is handed the camera's own target texture, so both refer to one
            // texture.
            Add<TerrainHillMapTexture>(hillMap, "m_renderTexture", hillMap.GetComponent<Camera>().targetTexture);

            foreach (string name in new[] { "CellSelectionCam", "SelectedCellCam" })
            {
                GameObject g = Root(name, roots);
                Camera cam = Add<Camera>(g);
                cam.orthographic = true;
                cam.enabled = false;
                // The two cell cameras use a small 64 by 64 target. Unlike the terrain cameras
                // they set no position, rotation or size here.
                cam.targetTexture = new RenderTexture(64, 64, 0);
                Projector projector = Add<Projector>(g);
                if (name == "CellSelectionCam") Add<CellSelectionCam>(g, "m_projector", projector);
                else Add<SelectedCellCam>(g, "m_projector", projector);
            }
        }

        static GameObject TerrainCam<T>(string name, List<GameObject> roots, Color clear, RenderTexture target) where T : Component
        {
            GameObject g = Root(name, roots);
            // Each camera is placed 200 up over the map centre and turned 90 degrees about x to
            // face straight down. Its orthographic half-height of 120 covers the full 240 side on
            // the square target.
            g.transform.position = new Vector3(MapSize / 2f, 200f, MapSize / 2f);
            g.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            Camera cam = Add<Camera>(g);
            cam.orthographic = true;
            cam.orthographicSize = MapSize / 2f;
            cam.backgroundColor = clear;
            cam.targetTexture = target;
            // Disabled cameras are skipped by Unity's per-frame rendering, so these fill their
            // textures only when rendered explicitly.
            cam.enabled = false;
            Add<T>(g);
            return g;
        }

        // Graph indices the game uses: 0 units (layered grid), 1 building helper grid, 2 wall positions (points),
        // 3 terrain grid, 4 map cells (points).
        static void BuildPathfinding(List<GameObject> roots)
        {
            AstarPath astar = Add<AstarPath>(Root("A*", roots));
            // Graphs must be added in the order listed above, because the game refers to them by
            // index.
            LayerGridGraph units = (LayerGridGraph)astar.data.AddGraph(typeof(LayerGridGraph));
            // Nodes 0.5 apart: a spot beside a building is usable only within 0.4 of its node (NearBuildingPosition.UpdateNode).
            Grid(units, LayerMask.GetMask(Consts.LAYER_FLOOR, Consts.LAYER_GRAPH_WALKABLE, Consts.LAYER_AGENT_WALKABLE), LayerMask.GetMask(Consts.LAYER_GRAPH_OBSTACLE));
            // This overrides the 120 by 120 set by Grid. 480 nodes over 240 units makes each node
            // 0.5 wide.
            units.SetDimensions(480, 480, MapSize / 480);
            // Graph 1 keeps Grid's 120 by 120 at 240 / 120 = 2 units per node. With an obstacle
            // mask of 0 it runs no collision check.
            Grid((GridGraph)astar.data.AddGraph(typeof(GridGraph)), LayerMask.GetMask(Consts.LAYER_FLOOR), 0);
            astar.data.AddGraph(typeof(PointGraph));
            // The siege engines' graph: the ground and the walks on built walls (cut off from the ground), blocked by built walls
            // and shut gates (the walls layer); nodes 0.5 apart, so a 1 m wall leaves no gap.
            GridGraph terrain = (GridGraph)astar.data.AddGraph(typeof(GridGraph));
            Grid(terrain, LayerMask.GetMask(Consts.LAYER_FLOOR, Consts.LAYER_GRAPH_WALKABLE), LayerMask.GetMask(Consts.LAYER_WALLS));
            terrain.SetDimensions(480, 480, MapSize / 480);
            astar.data.AddGraph(typeof(PointGraph));
        }

        /// <summary>
        /// Every grid is centred on the map at y 0, with a default of 120 nodes of 2 units and a
        /// climb limit of 1 unit. heightMask picks the layers the nodes stand on, and obstacles the
        /// layers that block them.
        /// </summary>
        static void Grid(GridGraph graph, int heightMask, int obstacles)
        {
            graph.center = new Vector3(MapSize / 2f, 0f, MapSize / 2f);
            graph.SetDimensions(120, 120, MapSize / 120);
            graph.maxClimb = 1f;
            graph.collision.heightMask = heightMask;
            graph.collision.mask = obstacles;
            // Collision testing is turned on only when an obstacle mask is given.
            graph.collision.collisionCheck = obstacles != 0;
        }

        static void BuildTrees(List<GameObject> roots)
        {
            GameObject treesGo = Root("TreesGenerator", roots);
            GameObject managerGo = Root("GPUI Prefab Manager", roots);
            GPUInstancerPrefabManager manager = Add<GPUInstancerPrefabManager>(managerGo);
            // Trees are spread over MapSize when no terrain is used, and drawn through the GPU
            // instancing manager created just above.
            Add<TreesGenerator>(treesGo, "m_prefabs", s_treePrefabs, "m_forestPrefab", s_forestPrefab, "prefabManager", manager,
                "m_grassDensityMap", s_treesDensity, "dencityDiv", 1f, "bufferSize", 4000, "sizeIfNoTerrain", MapSize,
                "randPower", 2f, "noiseOffset", 0f, "m_maxHeight", 100f);
            GPUICrowdManager crowd = Add<GPUICrowdManager>(Root("GPUI Crowd Manager", roots));
            crowd.prototypeList.AddRange(s_crowdPrototypes);
            // Grass grows thickest where the flatland noise is lowest (around the start cell).
            GPUInstancerDetailManager details = Add<GPUInstancerDetailManager>(Root("GPUI Detail Manager", roots), "terrain", s_terrain);
            // A 256 detail resolution with 16 per patch splits the terrain into 256 / 16 = 16
            // patches on each side.
            s_terrain.terrainData.SetDetailResolution(256, 16);
            // The grass map inverts the flatland lattice. Both use 64 texels, 5 cells and seed 3,
            // so a flatland value of 0.2 gives grass 0.8.
            Add<GrassSpawner>(Root("GrassSpawner", roots), "m_terrain", s_terrain, "m_grassDensityMap", LatticeNoise(64, 5, 3, (x, y, v) => 1f - v), "m_detailmanager", details);
            // The game is handed the three instancing managers, so this must run after BuildWorld
            // has set s_game.
            Set(s_game, "m_prefabManager", manager, "m_crowdManager", crowd, "m_detailManager", details);
        }

        // The dressing around the map (blank art): the border fog image effect on the main camera, a boat sailing its path
        // along the south rim and back to its landing, and the Christmas tree (it switches itself off outside December).
        // Fish swim in each lake (the lake prefab). The border forest rings the map just outside its edge; the canes are
        // scattered over the map at Start, where the terrain still lies flat at the ground height (the map is made later),
        // so their height band is set around that. Both draw from the one random at Start, before the map is made.
        static void BuildAmbient(List<GameObject> roots)
        {
            Vector3 centre = new Vector3(MapSize / 2f, GroundHeight, MapSize / 2f);
            GameObject borderTree = Prefab("Border tree");
            Add<MeshRenderer>(borderTree);
            GameObject forest = Root("Border forest", roots);
            forest.transform.position = centre;
            // The forest spawner sits at the map centre with a radius of half the map (120) plus
            // an offset of 10.
            Add<BorderForestSpawner>(forest, "m_radius", MapSize / 2f, "m_offset", 10f, "m_tree", borderTree);
            GameObject cane = Prefab("Cane");
            Add<MeshRenderer>(cane);
            GameObject canes = Root("Canes", roots);
            canes.transform.position = centre;
            Add<CaneSpawner>(canes, "m_spawnAtStart", true, "m_size", MapSize, "m_prefabs", List(cane), "m_terrain", s_terrain,
                "minY", GroundHeight - 0.5f, "maxY", GroundHeight + 0.5f);
            GameObject fogCentre = Root("Border fog centre", roots);
            fogCentre.transform.position = centre;
            // The fog effect sits on the main camera, so it needs s_camera from BuildCamera. Its
            // centre is a separate object at the map centre, with a radius of half the map.
            Add<BorderTreesFog>(s_camera.gameObject, "material", Mat("Border trees fog"), "scannerRadius", MapSize / 2f, "scanerCenter", fogCentre.transform);

            GameObject path = Root("Boat path", roots);
            List<Transform> nodes = new List<Transform>();
            // Three path nodes run along z = 8 at x = 20, 120 and 220, all on the ground height.
            // The boat starts at the first one.
            foreach (float x in new[] { 20f, 120f, 220f })
            {
                GameObject node = Go("node", path);
                node.transform.position = new Vector3(x, GroundHeight, 8f);
                Add<BoatPathNode>(node);
                nodes.Add(node.transform);
            }
            Add<BoatPath>(path, "m_nodes", nodes);
            GameObject parking = Go("Boat parking", path);
            // The parking spot sits 6 units west of the first node, at x = 14.
            parking.transform.position = new Vector3(14f, GroundHeight, 8f);
            GameObject boat = Root("Boat", roots);
            boat.transform.position = nodes[0].position;
            Add<MeshRenderer>(boat);
            // The boat paths only on the terrain graph, graph 3, and follows it with RichAI.
            Add<Seeker>(boat).graphMask = Consts.TERRAIN_GRAPH;
            Add<RichAI>(boat);
            Add<SimpleBoat>(boat, "m_boatPath", path.GetComponent<BoatPath>(), "m_boatParkingPosition", parking.transform);

            GameObject christmas = Root("Christmas tree", roots);
            // The tree stands 12 units east and 12 north of the map centre.
            christmas.transform.position = centre + new Vector3(12f, 0f, 12f);
            Add<MeshRenderer>(christmas);
            Add<ChristmasTree>(christmas);
        }

        static void BuildManagers(List<GameObject> roots)
        {
            s_selection = Add<SelectionManager>(Root("SelectionManager", roots), "m_fxTargetPoint_prefab", s_fxPrefab);
            Add<CursorManager>(Root("CursorManager", roots));
            // This manager is passed a false m_useJobs.
            Add<OnWallPositionsManager>(Root("OnWallPositionsManager", roots), "m_useJobs", false);
            Add<LightsManager>(Root("LightsManager", roots));
            Add<MaterialManager>(Root("MaterialManager", roots), "m_buildingProcessStep", Mat("Building process step"), "m_ghost", Mat("Ghost"));
            Add<QuestManager>(Root("QuestManager", roots));
            GameObject notifications = Root("NotificationManager", roots);
            List<BaseNotificationChecker> checkers = new List<BaseNotificationChecker>
            {
                Checker<BarnLimitChecker>(notifications, NotificationType.BARN_LIMIT),
                Checker<BuildingNotWorkingChecker>(notifications, NotificationType.BUILDING_NOT_WORKING),
                Checker<BuildingWaitBuilder>(notifications, NotificationType.BUILDING_WAIT_BUILDER),
                Checker<HomeChecker>(notifications, NotificationType.NOT_ENOUGH_HOME),
                Checker<MoodChecker>(notifications, NotificationType.LOW_MOOD),
                Checker<NoFoodCheker>(notifications, NotificationType.NO_FOOD),
                Checker<NoGoldChecker>(notifications, NotificationType.NO_GOLD_ARMY),
                Checker<TreasuryLimitChecker>(notifications, NotificationType.TREASURY_LIMIT),
                Checker<WarehouseLimitChecker>(notifications, NotificationType.WAREHOUSE_LIMIT),
                Checker<WorkerCantReachWorkingPlace>(notifications, NotificationType.WORKER_CANT_REACH_WORK_PLACE),
            };
            Add<NotificationManager>(notifications, "m_notifications", checkers);
            Add<TowerSiegeManager>(Root("TowerSiegeManager", roots), "m_towerSieges", s_towerSiegePrefabs);
            Add<WallsAnalyzer>(Root("WallsAnalyzer", roots));
            // Every footprint size gets the same single ruins prefab. The dust particle system is
            // added to its prefab here, and that prefab's object is passed in.
            Add<DestroyedBuildingManger>(Root("DestroyedBuildingManger", roots), "m_1x1", List(s_ruinsPrefab), "m_2x1", List(s_ruinsPrefab),
                "m_2x2", List(s_ruinsPrefab), "m_4x1", List(s_ruinsPrefab), "m_3x3", List(s_ruinsPrefab), "m_particles", Add<ParticleSystem>(Prefab("Building dust")).gameObject);
            Add<FXManager>(Root("FXManager", roots), "m_fxList", s_fx);
            Add<DoorsManager>(Root("DoorsManager", roots));
            Add<MarketsBonusAreaManager>(Root("MarketsBonusAreaManager", roots));
            Add<SquadsBindManager>(Root("SquadsBindManager", roots));
            Add<MapObjects>(Root("MapObjects", roots));
            Add<SawmillTreesDistanceUpdater>(Root("SawmillTreesDistanceUpdater", roots));
            Add<GroupSelection>(Root("GroupSelection", roots));
            GameObject audio = Root("AudioEventsManager", roots);
            AudioEventsManager events = Add<AudioEventsManager>(audio, "m_sfxAudioSource_prefab", s_audioSourcePrefab);
            // The manager's UI and world sounds are a short blank clip, so they play (and end) as sounds do.
            SimpleAudioEvent sound = Asset<SimpleAudioEvent>("Sound", "clips", new[] { Clip("Sound", 0.2f) }, "volume", Range(1f, 1f), "pitch", Range(1f, 1f));
            // Every public field whose type is AudioEvent or derived from it gets the same sound
            // asset. They all share one instance.
            foreach (System.Reflection.FieldInfo f in typeof(AudioEventsManager).GetFields())
            {
                if (typeof(AudioEvent).IsAssignableFrom(f.FieldType)) f.SetValue(events, sound);
            }
            GameObject music = Root("MusicManager", roots);
            // The day and night music sources are two separate AudioSources on the same object.
            Add<MusicManager>(music, "m_dayAudioSource", Add<AudioSource>(music), "m_nightAudioSource", Add<AudioSource>(music),
                "m_dayMusicList", List(Clip("Day music", 180f)), "m_nightMusicList", List(Clip("Night music", 180f)), "m_mainMenuMusic", Clip("Menu music", 180f));
        }

        // The checkers run from NotificationManager's Update, so their own objects stay inactive.
        static BaseNotificationChecker Checker<T>(GameObject parent, NotificationType type) where T : BaseNotificationChecker
        {
            // Each checker gets its own child object named after its type, and the notification
            // type it reports.
            return Add<T>(Go(typeof(T).Name, parent, false), "m_type", type);
        }

        // Fields of the world that point into the GUI, set once both halves exist.
        static void BuildWorldLinks()
        {
            // This reads GUI statics (the selection square, its image and the canvas). It must run
            // after both BuildWorld and the GUI build, or these references stay null.
            Set(s_selection, "m_selectionSquare", s_selectionSquare, "m_selectionSquareImage", s_selectionSquareImage,
                "m_canvasScaler", s_canvas.GetComponent<CanvasScaler>());
            Set(s_game, "m_statsGUI", s_statsGUI, "m_cam", s_camera, "m_cameraHolder", s_cameraHolder, "m_canvas", s_canvas);
        }
    }
}
