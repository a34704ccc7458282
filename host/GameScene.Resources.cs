/*
 * Builds what the map generator spreads over a new map and hands it to a ResourcesSpawner and its
 * settings library. BuildResourceAssets makes the tree density texture and registers two stone
 * prefabs. It then calls BuildSpawnSettings, which fills s_spawnSettings and builds the three
 * resource amount levels and three neutral levels. SetResourcePrefabs and SetSpawnSettings copy
 * these onto a given spawner or library, so they must run after BuildResourceAssets. Each
 * spawnable prefab carries colliders that mark its footprint.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host
{
    // What the map generator spreads over a new map: the resource prefabs of ResourcesSpawner, the spawn settings
    // per resource amount and neutral setting, the tree density map and the decorative stones.
    public static partial class GameScene
    {
        /// <summary>
        /// While this is null, SetSpawnSettings gives both the standard and the many-neutrals
        /// levels the no-neutrals setting.
        /// </summary>
        static GameObject s_neutralsSpawnPrefab;
        static ResourcesSpawnerSettings s_sparse, s_standard, s_abundant;
        static NeutralsSpawnSettings s_noNeutrals, s_someNeutrals, s_manyNeutrals;
        /// <summary>
        /// One spawn setting per resource type, filled by BuildSpawnSettings; Spawn, Extra and
        /// SetResourcePrefabs look types up here.
        /// </summary>
        static Dictionary<ResourceType, ResourceSpawnSettings> s_spawnSettings;

        static void BuildResourceAssets()
        {
            s_treesDensity = TreesDensity(64);
            // Registers two stones, as "stones/Stone 1" and "stones/Stone 2".
            for (int i = 0; i < 2; i++)
            {
                GameObject stone = Prefab("Stone " + (i + 1));
                Add<MeshRenderer>(stone);
                Engine.RegisterResource("stones/Stone " + (i + 1), stone);
            }
            BuildSpawnSettings();
        }

        // Forest along the map's rim and in a few groves inside: red is the chance of a tree per texel.
        static Texture2D TreesDensity(int size)
        {
            return LatticeNoise(size, 4, 7, (x, y, noise) =>
            {
                // rim is 1 on the map edge and falls linearly to 0 at 12% of the size inward. For
                // size 64, distance 0 gives 1, distance 4 gives 1 − 4/7.68 ≈ 0.48, and a distance
                // of 8 or more gives 0.
                float rim = Mathf.Clamp01(1f - Math.Min(Math.Min(x, y), Math.Min(size - 1 - x, size - 1 - y)) / (size * 0.12f));
                // Noise up to 0.55 makes no grove; noise of 0.75 gives 0.5, and 0.95 or more gives
                // 1.
                float grove = Mathf.Clamp01((noise - 0.55f) * 2.5f);
                // The larger of rim and grove is kept, then scaled by 0.9, so no texel is certain
                // to hold a tree; an edge texel gives 0.9.
                return Mathf.Clamp01(Math.Max(rim, grove)) * 0.9f;
            });
        }

        static void SetResourcePrefabs(ResourcesSpawner spawner)
        {
            GameObject slope = Prefab("Terrain slope");
            Add<TerrainSlope>(slope, "m_type", ResourceType.TERRAIN_SLOPE);
            GameObject castlePlace = Prefab("Castle place");
            // The castle place's footprint is a trigger sphere of radius 5.
            Add<CastlePlace>(castlePlace, "m_type", ResourceType.CASTLE_PLACE, "m_colliders", List<Collider>(Sphere(castlePlace, 5f)));
            // The gold and stone settings are read from s_spawnSettings, so BuildSpawnSettings
            // must have run first, or the indexer throws.
            Set(spawner, "m_terrainSlope", slope, "m_castlePlace", castlePlace,
                "m_miningStoneSpawner", Mine("Stone deposit", ResourceType.STONE), "m_miningGoldSpawner", Mine("Gold deposit", ResourceType.GOLD),
                "m_cowPlace", AnimalSpawner("Cows", ResourceType.COW, typeof(Animal), AnimalType.COW, PrototypeType.cow, 4),
                "m_sheepPlace", AnimalSpawner("Sheep", ResourceType.SHEEP, typeof(Animal), AnimalType.SHEEP, PrototypeType.sheep, 4),
                "m_boarSpawner", AnimalSpawner("Boars", ResourceType.BOAR, typeof(WildAnimal), AnimalType.BOAR, PrototypeType.boar, 4),
                "m_deerSpawner", AnimalSpawner("Deer", ResourceType.DEER, typeof(WildAnimal), AnimalType.DEER, PrototypeType.deer, 5),
                "m_wheatPlace", WheatPlace(), "m_lake", LakePrefab(), "m_neutrals_easy", s_neutralsSpawnPrefab,
                "goldSpawnSettings", s_spawnSettings[ResourceType.GOLD], "stoneSpawnSettings", s_spawnSettings[ResourceType.STONE]);
        }

        static GameObject Mine(string name, ResourceType type)
        {
            GameObject g = Prefab(name);
            g.layer = Layer(Consts.LAYER_GRAPH_OBSTACLE);
            BoxCollider body = Add<BoxCollider>(g);
            // The box is 3 by 3 wide and 2 tall; centering it at y 1 makes it rest on y 0.
            body.size = new Vector3(3f, 2f, 3f);
            body.center = new Vector3(0f, 1f, 0f);
            List<MiningPlace> places = new List<MiningPlace>();
            for (int i = 0; i < 3; i++)
            {
                // Three places at 0, 120 and 240 degrees on a 2.5 circle: (0, 0, 2.5), about
                // (2.17, 0, −1.25) and about (−2.17, 0, −1.25), all inside the 3-radius sphere
                // below.
                float angle = i * 120f * Mathf.Deg2Rad;
                places.Add(Add<MiningPlace>(Go("mining place " + i, g, new Vector3(Mathf.Sin(angle) * 2.5f, 0f, Mathf.Cos(angle) * 2.5f))));
            }
            // The mine removes trees within 3 units, which matches its 3-radius footprint sphere.
            Add<MiningResource>(g, "m_type", type, "m_collider", body, "m_places", places, "m_tools", Go("tools", g, false),
                "m_addTools", Go("additional tools", g, false), "m_colliders", List<Collider>(Sphere(g, 3f)), "m_removeTrees", true, "m_removeTreesRadius", 3f);
            return g;
        }

        static GameObject AnimalSpawner(string name, ResourceType type, Type component, AnimalType animal, PrototypeType model, int count)
        {
            GameObject g = Prefab(name);
            // The agent is named after the lowercased animal type, so AnimalType.COW gives "cow".
            // Every animal is neutral, with 40 health and speed 2.
            GameObject agent = AgentPrefab(new AgentDef { name = animal.ToString().ToLowerInvariant(), component = component, model = model, faction = Factions.NEUTRALS, health = 40f, speed = 2f });
            agent.layer = Layer(Consts.LAYER_SELECTABLE_OBJECT);
            agent.tag = "Untagged";
            Set(agent.GetComponent<WildAnimal>(), "m_animalType", animal, "m_canSleep", true);
            // The herd's area is only measured (resource spacing), never touched: hunters' arrows fly through it.
            SphereCollider area = Sphere(g, 4f);
            area.enabled = false;
            Add<WildAnimalSpawner>(g, "m_type", type, "m_count", count, "m_animalPref", agent, "m_colliders", List<Collider>(area));
            return g;
        }

        static GameObject WheatPlace()
        {
            GameObject g = Prefab("Wheat place");
            GameObject grass = Prefab("Wheat");
            Add<MeshRenderer>(grass);
            // The wheat spawns its grass at start over a size of 4, which matches the place's
            // 4-radius footprint.
            Add<WheetSpawner>(Go("wheat", g), "m_spawnAtStart", true, "m_size", 4f, "m_grassDensity", 1, "m_grassPrefab", grass, "m_ignoreYPos", true);
            // The fixing radius of 4 equals the footprint sphere, while the spawn radius of 3 lies
            // inside it.
            Add<ResourcePlace>(g, "m_type", ResourceType.WHEAT, "m_buildingType", BuildingType.FARM_WHEAT, "m_fixingRadius", 4f, "m_spawnRadius", 3f,
                "m_colliders", List<Collider>(Sphere(g, 4f)));
            return g;
        }

        static GameObject LakePrefab()
        {
            GameObject g = Prefab("Lake");
            GameObject circle = Prefab("Lake circle");
            SphereCollider sphere = Sphere(circle, 3f);
            // The water is a trigger capsule, so it reports overlaps without blocking movement.
            Add<CapsuleCollider>(Go("water", circle)).isTrigger = true;
            GameObject grass = Go("grass remover", circle);
            Add<GrassRemover>(grass, "m_grassRemovers", List<Collider>(Sphere(grass, 3f)));
            // The circle lowers the terrain (Lake.Init): it lies on the terrain editors' layer, which arrows fly through.
            SetLayer(circle, Consts.LAYER_TERRAIN_EDITORS);
            GameObject fish = Prefab("Fish");
            Add<Fish>(fish);
            Add<FishSpawn>(Go("fish", g), "m_fishPref", fish, "m_count", 4, "m_radius", 2f);
            // Lake keeps the circle's sphere collider as its prefab reference; the grass remover
            // and the fish hang under their own children.
            Add<Lake>(g, "m_type", ResourceType.FISH, "m_sphereCollider_prefab", sphere);
            return g;
        }

        // Rings around the start cell: ring 1 gets food and stone, ring 2 gold and more food, farther rings the rest.
        static void BuildSpawnSettings()
        {
            s_spawnSettings = new Dictionary<ResourceType, ResourceSpawnSettings>();
            foreach (ResourceType type in new[] { ResourceType.STONE, ResourceType.GOLD, ResourceType.FOOD, ResourceType.COW, ResourceType.SHEEP,
                ResourceType.WHEAT, ResourceType.FISH, ResourceType.BOAR, ResourceType.DEER, ResourceType.NEUTRALS_EASY })
            {
                // Boars and deer get the forest filter; every other type gets no filter.
                ResourceType filter = type == ResourceType.BOAR || type == ResourceType.DEER ? ResourceType.FOREST : ResourceType.NONE;
                // Each setting excludes the flag union of minerals, animals, fish, wheat and easy
                // neutrals.
                s_spawnSettings[type] = Asset<ResourceSpawnSettings>(type.ToString(), "type", type, "resourcesFilter", filter,
                    "excludeResources", ResourceType.MINERALS | ResourceType.ANIMAL | ResourceType.FISH | ResourceType.WHEAT | ResourceType.NEUTRALS_EASY);
            }
            // The possible foods, in this order: cows, sheep, wheat, fish, boars, deer.
            ResourceSpawnSettingsList foods = Asset<ResourceSpawnSettingsList>("Foods", "settings", List(s_spawnSettings[ResourceType.COW],
                s_spawnSettings[ResourceType.SHEEP], s_spawnSettings[ResourceType.WHEAT], s_spawnSettings[ResourceType.FISH],
                s_spawnSettings[ResourceType.BOAR], s_spawnSettings[ResourceType.DEER]));
            // The three levels differ only by amount: 1, 2 or 3.
            s_sparse = SpawnSettings("Sparse", foods, 1);
            s_standard = SpawnSettings("Standard", foods, 2);
            s_abundant = SpawnSettings("Abundant", foods, 3);
            s_noNeutrals = Asset<NeutralsSpawnSettings>("No neutrals");
            // Standard neutrals add 2 extra easy-neutral spawns and many neutrals add 4, each at a
            // minimum radius of 3; no neutrals adds none.
            s_someNeutrals = Asset<NeutralsSpawnSettings>("Standard neutrals", "m_additionalNeutralsSpawns", List(Extra(ResourceType.NEUTRALS_EASY, 2, 3)));
            s_manyNeutrals = Asset<NeutralsSpawnSettings>("Many neutrals", "m_additionalNeutralsSpawns", List(Extra(ResourceType.NEUTRALS_EASY, 4, 3)));
        }

        static ResourcesSpawnerSettings SpawnSettings(string name, ResourceSpawnSettingsList foods, int amount)
        {
            // With amount 2, ring 1 holds exactly 2 food and 1 stone, and ring 2 holds 1 gold, 1
            // to 2 food and 0 to 1 stone. The extras are 2 stone, 2 gold and 3 food, each at a
            // minimum radius of 3. With amount 1 (sparse), ring 2 has exactly 1 food.
            ResourceSpawnList ring1 = Asset<ResourceSpawnList>(name + " ring 1", "spawns", List(Spawn(ResourceType.FOOD, amount, amount), Spawn(ResourceType.STONE, 1, 1)));
            ResourceSpawnList ring2 = Asset<ResourceSpawnList>(name + " ring 2", "spawns", List(Spawn(ResourceType.GOLD, 1, 1), Spawn(ResourceType.FOOD, 1, amount), Spawn(ResourceType.STONE, 0, 1)));
            return Asset<ResourcesSpawnerSettings>(name, "m_radiusesResources", List(ring1, ring2), "m_possibleFoods", foods,
                "m_additionalResourcesSpawns", List(Extra(ResourceType.STONE, amount, 3), Extra(ResourceType.GOLD, amount, 3), Extra(ResourceType.FOOD, amount + 1, 3)));
        }

        static ResourceSpawn Spawn(ResourceType type, int min, int max)
        {
            // A type with no entry gets a null settings reference instead of throwing.
            return Asset<ResourceSpawn>(type + " spawn", "settings", s_spawnSettings.ContainsKey(type) ? s_spawnSettings[type] : null, "minCount", min, "maxCount", max);
        }

        static AdditionalResourceSpawn Extra(ResourceType type, int count, int minRadius)
        {
            // Indexes s_spawnSettings directly, so a type that BuildSpawnSettings did not fill
            // throws KeyNotFoundException.
            return Asset<AdditionalResourceSpawn>(type + " extra", "settings", s_spawnSettings[type], "сount", count, "minRadius", minRadius);
        }

        static void SetSpawnSettings(ResourcesSpawnerSettingsLibrary library)
        {
            // The demo uses the standard resources with no neutrals. Without a neutrals spawn
            // prefab, the standard and many-neutrals levels also fall back to none.
            Set(library, "m_sparseResources", s_sparse, "m_standardResources", s_standard, "m_abundandResources", s_abundant, "m_demoResources", s_standard,
                "m_noNeutrals", s_noNeutrals, "m_standardNeutrals", s_neutralsSpawnPrefab != null ? s_someNeutrals : s_noNeutrals,
                "m_alotNeutrals", s_neutralsSpawnPrefab != null ? s_manyNeutrals : s_noNeutrals, "m_demoNeutrals", s_noNeutrals);
        }
    }
}
