/*
 * Holds game-wide tuning values as static fields. Only the damaged-units health flag is stored:
 * Load reads it from PlayerPrefs, and the showDamagetUnitsHealth setter writes it back.
 */
using UnityEngine;

public class GameSettings
{
    public static int MIN_TREES_IN_CELL_FOR_FOREST = 10;
    public static int TREE_PER_1_CART = 24;

	public static int AUTOSAVES_COUNT = 3;

    public static bool SHOW_DAMAGED_UNITS_HEALTH = false;
	private const string SHOW_DAMAGED_UNITS_HEALTH_SAVE = "SHOW_DAMAGED_UNITS_HEALTH";

    public static void Load()
	{
		SHOW_DAMAGED_UNITS_HEALTH = PlayerPrefs.GetInt(SHOW_DAMAGED_UNITS_HEALTH_SAVE, 0) == 1;
	}

	public static bool showDamagetUnitsHealth
	{
		set
		{
			SHOW_DAMAGED_UNITS_HEALTH = value;
			PlayerPrefs.SetInt(SHOW_DAMAGED_UNITS_HEALTH_SAVE, SHOW_DAMAGED_UNITS_HEALTH ? 1 : 0);
		}
	}
}
