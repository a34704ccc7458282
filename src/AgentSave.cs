/*
 * Serializable snapshot of one agent's state: identity, type, transform, health, movement target
 * and picked enemy. The three id fields default to -1.
 */
using UnityEngine;

[System.Serializable]
public class AgentSave
{
    public int id;
    public AgentType type;
    public Vector3Ser position;
    public float rotation;
    public bool dead;
    public float health;
    public bool needMoveToTarget;
    public Vector3Ser destination;
    public bool attackEnemyFromUserPick;
    public Vector3Ser userPickEnemyLasyPos;
    public int finalTargetWallPositionId = -1;
    public int onWallPositionId = -1;
    public int userPickEnemyId = -1;
}
