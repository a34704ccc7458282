/*
 * Asset pairing resource spawn settings with a spawn count and a minimum radius.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New AdditionalResourceSpawn", menuName = "Resources/AdditionalResourceSpawn")]
public class AdditionalResourceSpawn : ScriptableObject
{
    public ResourceSpawnSettings settings;

    public int сount;

    public int minRadius;
}
