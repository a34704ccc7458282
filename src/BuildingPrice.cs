/*
 * Cost of a building: a price plus wood and stone amounts, all floats.
 */
using UnityEngine;

public struct BuildingPrice
{
    public float price;
    public float wood;
    public float stone;
}
