/*
 * Serializable level state: the level, exp within it, and exp beyond the cap.
 */
using UnityEngine;

[System.Serializable]
public class LevelModifierSave: ModifierSave
{
    public int lvl;
    public float exp;
    public float expOverLvl;
}
