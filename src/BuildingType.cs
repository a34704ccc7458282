/// <summary>
/// Kinds of building that can exist, including walls, gates, towers, barracks, farms and
/// decorations such as bushes and arches. Values count from HOUSE = 0 in declared order, so
/// inserting an entry renumbers every later one.
/// </summary>
public enum BuildingType {
    HOUSE,
    ARCHERY,
    BARRACK_KNIGHT,
    BARRACK_KNIGHT_2H,
    BARRACK_SPEARS,
    CARAVAN,
    CHURCH,
    FARM,
    FIELD,
    FORGE,
    FOUNTAIN,
    GARDEN,
    GRANARY,
    HEAL_HOUSE,
    MARKET,
    REPAIR,
    SAWMILL,
    STABLE,
    TAVERN,
    TRAINING_CAMP,
    WELL,
    WINDMILL,
    CASTLE,
    TOWER,
    FARM_WHEAT,
    HUNTER_HUT,
    TOWER_WOOD,
    TOWER_STONE,
    GATE_FENCE,
    GATE_WOOD,
    GATE_STONE,
    MINING_STONE,
    MINING_GOLD,
    FISH_HOUSE,
    LADDER_1,
    BARRACK_MELLEE,
    RANGER_HOUSE,
    WOOD_FENCE,
    WOOD_WALL,
    STONE_WALL,
    STATUE,
    TREE_1,
    ARCH_1,
    ARCH_2,
    BUSH_1,
    BUSH_2,
    BUSH_3,
    BUSH_4,
    BARRACK_RANGED,
    BUILDERS_GUILD,
    SCARE_CROW,
    NEUTRAL_EASY,
    SIEGE_WORKSHOP,
    STORAGE,
    STORAGE_FOOD,
    TREASURY
}
