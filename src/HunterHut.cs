/*
 * Declares a BaseBuilding type with no members of its own, so all behaviour comes from
 * BaseBuilding.
 */
using UnityEngine;

public class HunterHut : BaseBuilding
{

}
