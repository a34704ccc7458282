/*
 * Bit flags for resources and map features; each base kind has its own bit, so values combine with
 * bitwise OR.
 */
using UnityEngine;
using System;

[System.FlagsAttribute]
public enum ResourceType {
    NONE = 0,

    WHEAT = 1 << 0,
    SHEEP = 1 << 1,
    COW = 1 << 2,
    FISH = 1 << 3,
    WOOD = 1 << 4,
    STONE = 1 << 5,
    DEER = 1 << 6,
    BOAR = 1 << 7,
    GOLD = 1 << 8,

    FOREST = 1 << 9,

    NEUTRALS_EASY = 1 << 10,
    NEUTRALS_MEDIUM = 1 << 11,
    NEUTRALS_HARD = 1 << 12,

    TERRAIN_SLOPE = 1 << 13,

    CASTLE_PLACE = 1 << 14,

    /// <summary>
    /// MINERALS equals 288, which is STONE 32 plus GOLD 256.
    /// </summary>
    MINERALS = STONE | GOLD, //1 << 8 | 1 << 5
    FARM_ANIMAL = COW | SHEEP,
    WILD_ANIMAL = BOAR | DEER, //1 << 6 | 1 << 7
    ANIMAL = FARM_ANIMAL | WILD_ANIMAL, //1 << 6 | 1 << 7 | 1 << 1 | 1 << 2
    FOOD = WHEAT | ANIMAL | FISH, // 1 << 0 | 1 << 6 | 1 << 7 | 1 << 2 | 1 << 1 | 1 << 3

    /// <summary>
    /// ALL_RES covers only stone, gold and food kinds, leaving out WOOD and FOREST.
    /// </summary>
    ALL_RES = MINERALS | FOOD,

    ALL_NEUTRALS = NEUTRALS_EASY | NEUTRALS_MEDIUM | NEUTRALS_HARD

}
