/// <summary>
/// Serializable difficulty levels, explicitly numbered from 0 (HAPPY_SHEEP) to 7 (DIVINITY).
/// </summary>
[System.Serializable]
public enum CombatDifficulty
{
    HAPPY_SHEEP = 0,
    VILLAGER = 1,
    RECRUIT = 2,
    KNIGHT = 3,
    VETERAN = 4,
    HERO = 5,
    KING = 6,
    DIVINITY = 7
}
