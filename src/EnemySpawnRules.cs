/*
 * Per-agent-type spawn rule holding the danger cost per unit and the minimum wave danger.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "enemy rule", menuName = "EnemyRule")]
public class EnemySpawnRules : ScriptableObject
{
    public AgentType type = AgentType.ARCHER;

    public int dangerCost = 5;

    public int minWaveDanger;
}
