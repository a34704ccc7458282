/*
 * Serializable game length choices with explicit values, where DEMO_5_DAYS is 6 and comes after
 * unlimited.
 */
using UnityEngine;


[System.Serializable]
public enum GameDurationSetting
{
    GD_10_DAYS = 0,
        GD_15_DAYS = 1,
        GD_20_DAYS = 2,
    GD_25_DAYS = 3,
    GD_30_DAYS = 4,
    GD_UNLIMITED_DAYS = 5,
    DEMO_5_DAYS = 6
}
