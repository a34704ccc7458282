/*
 * Serializable save record that adds to AgentSave a worker's building links, stored as integer
 * IDs, and its work type.
 */
using UnityEngine;
using Pathfinding;

[System.Serializable]
public class WorkerSave : AgentSave
{
    public int homeBuildingID;
    public int workPlaceBuildingID;
    public int builderTargetBuildingID;

    public Condition workType;
}
