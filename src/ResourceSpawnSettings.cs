/*
 * Asset giving a resource type plus filter and exclusion types.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Resource spawn settings", menuName = "Resources/ResourceSpawnSettings")]
public class ResourceSpawnSettings : ScriptableObject {
    public ResourceType type;
    public ResourceType resourcesFilter;
    public ResourceType excludeResources;
}
