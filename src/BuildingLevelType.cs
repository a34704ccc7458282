/// <summary>
/// One entry per building and upgrade level, grouped by building, where the suffix _1 to _3 gives
/// the level. The size of each group shows how many levels that building has, from one for RAMP_1
/// to three for HOUSE or TAVERN. Walls have no suffix, and each DEC_ decoration has a single level.
/// Values are implicit and count from CASTLE_1 = 0 in declared order, so adding, removing or moving
/// an entry shifts every value after it wherever these are stored as numbers.
/// </summary>
public enum BuildingLevelType {
    CASTLE_1,
    CASTLE_2,
    CASTLE_3,

    HOUSE_1,
    HOUSE_2,
    HOUSE_3,

    WOOD_GATE_1,
    WOOD_GATE_2,

    STONE_GATE_1,
    STONE_GATE_2,

    WOOD_TOWER_1,
    STONE_TOWER_1,

    ARCHERY_1,
    ARCHERY_2,
    ARCHERY_3,

    BARRACK_MELLEE_1,
    BARRACK_MELLEE_2,
    BARRACK_MELLEE_3,

    BUILDERS_GUILD_1,
    BUILDERS_GUILD_2,
    BUILDERS_GUILD_3,

    FENCE_GATE_1,
    FENCE_GATE_2,

    CHURCH_1,
    CHURCH_2,
    CHURCH_3,

    DEC_ARCH1_1,
    DEC_ARCH2_1,
    DEC_BUSH1_1,
    DEC_BUSH2_1,
    DEC_BUSH3_1,
    DEC_BUSH4_1,
    DEC_FOUNTAUN1_1,
    DEC_SCARECROW1_1,
    DEC_STATUE1_1,
    DEC_TREE1_1,

    FARM_1,
    FARM_2,
    FARM_3,

    FARM_WHEAT_1,
    FARM_WHEAT_2,
    FARM_WHEAT_3,

    FISHING_HOUSE_1,
    FISHING_HOUSE_2,
    FISHING_HOUSE_3,

    HUNTER_HUT_1,
    HUNTER_HUT_2,
    HUNTER_HUT_3,

    RAMP_1,

    SAWMIL_1,
    SAWMIL_2,
    SAWMIL_3,

    TAVERN_1,
    TAVERN_2,
    TAVERN_3,

    FENCE_WALL,
    WOOD_WALL,
    STONE_WALL,

    WELL_1,
    WELL_2,
    WELL_3,

    WINDMILL_1,
    WINDMILL_2,
    WINDMILL_3,

    STONE_QUARRY_1,
    STONE_QUARRY_2,
    STONE_QUARRY_3,

    SUNSTONE_WORKSHOP_1,
    SUNSTONE_WORKSHOP_2,
    SUNSTONE_WORKSHOP_3,

    NEUTRAL_EASY_1,

    MARKET_1,
    MARKET_2,
    MARKET_3,

    SIEGE_WORKSHOP_1,
    SIEGE_WORKSHOP_2,

    STORAGE_1,
    STORAGE_2,

    STORAGE_FOOD_1,
    STORAGE_FOOD_2,


    TREASURY_1,
    TREASURY_2,
}
