/*
 * Building type that adds nothing to BaseBuilding and differs only by type.
 */
using UnityEngine;

public class MiningBuilding : BaseBuilding
{
}
