/*
 * Asset holding a list of resource spawns to choose from.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New resource spawn list", menuName = "Resources/ResourceSpawnList")]
public class ResourceSpawnList : ScriptableObject {
    public List<ResourceSpawn> spawns;

    /// <summary>
    /// Picks uniformly, since the integer Random.Range excludes its maximum. An empty list throws.
    /// </summary>
    public ResourceSpawn getRandom { get { return spawns[Random.Range(0, spawns.Count)]; } }
}
