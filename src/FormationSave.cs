/*
 * Serializable snapshot of a formation, filled by ApplySaveData and read by Load. Agents are
 * stored by id, with -1 for a missing reference.
 */
using System.Collections.Generic;

[System.Serializable]
public class FormationSave
{
    public List<int> agents;
    public List<int> closestAgents;
    public int closestAgent;
    public float rotation;
    public Vector3Ser position;
    public Vector3Ser target;
    public bool trySplitWhenAllAgentsHaveOnWallPath;
    public int approachingOnWallPositionId;
    public bool formationShapeMirrorPosition;
    public bool needTeleportToClosestAgentPathPosition;
    public bool waitingForClosestAgent;
    public bool followTargetObject;
    public int targetAgentId = -1;
    public Vector3Ser lastTargetAgentPos;
}
