/*
 * Asset holding spawn settings from which one is picked at random.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Resource spawn Settings list", menuName = "Resources/ResourceSpawnSettingsList")]
public class ResourceSpawnSettingsList : ScriptableObject {
    public List<ResourceSpawnSettings> settings;

    /// <summary>
    /// Uniform pick, since the maximum is excluded. An empty list makes the index throw.
    /// </summary>
    public ResourceSpawnSettings getRandom { get { return settings[Random.Range(0, settings.Count)]; } }
}
