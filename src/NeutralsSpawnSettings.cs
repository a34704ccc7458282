/*
 * Asset listing radius-based neutral spawn lists plus any additional neutral spawns.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New NeutralsSpawnSettings", menuName = "Resources/NeutralsSpawnSettings")]
public class NeutralsSpawnSettings : ScriptableObject {
    public List<ResourceSpawnList> m_neutralsRadiuses;
    public List<AdditionalResourceSpawn> m_additionalNeutralsSpawns;
}
