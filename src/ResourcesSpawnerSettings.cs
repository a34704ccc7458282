/*
 * Asset grouping radius spawn lists, possible foods and additional resource spawns for the
 * resource spawner.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New ResourcesSpawnerSettings", menuName = "Resources/ResourcesSpawnerSettings")]
public class ResourcesSpawnerSettings : ScriptableObject {
    public List<ResourceSpawnList> m_radiusesResources;
    public ResourceSpawnSettingsList m_possibleFoods;
    public List<AdditionalResourceSpawn> m_additionalResourcesSpawns;
}
