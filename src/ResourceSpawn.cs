/*
 * Asset pairing spawn settings with a minimum and maximum count.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Resource spawn", menuName = "Resources/ResourceSpawn")]
public class ResourceSpawn : ScriptableObject {
    public ResourceSpawnSettings settings;
    public int minCount;
    public int maxCount;
}
