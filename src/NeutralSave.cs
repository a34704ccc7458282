/*
 * Agent save data plus spawn id, cell id and boss leave timer.
 */
using UnityEngine;

[System.Serializable]
public class NeutralSave : AgentSave
{
    public int spawnID;
    public int cellID;
    public float currentBossLeaveTime;
}
