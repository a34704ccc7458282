/*
 * Unit stat asset with level 1 and max-level values, whose level lookup returns the level 1 value
 * for every level.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New AgentLvlStats", menuName = "AgentLvlStats")]
public class AgentLvLStats : ScriptableObject
{
    [Header("Это характеристики одного юнита")]
    public int healthLvl1 = 100;

    public int healthMaxLvl = 200;

    public int stunHealthLvl1 = 50;

    public int stunHealthMaxLvl = 50;

    public int maxLvl = 10;

    public float attackDelay = 1f;

    public int GetStunHealth(int level)
    {
        return (int)GetVal(level, stunHealthLvl1, stunHealthMaxLvl);
    }

    /// <summary>
    /// Ignores level and valMaxLvL, so GetStunHealth gives stunHealthLvl1 at any level.
    /// </summary>
    public float GetVal(int level, float valLvL1, float valMaxLvL)
    {
        return valLvL1;
    }
}
