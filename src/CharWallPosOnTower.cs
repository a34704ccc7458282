/*
 * On enable, hands every CharacterWallPosition under this object, itself included, to the nearest
 * BaseBuilding among its parents, filling that building's neighbour or no-neighbour list as m_type
 * selects; with no parent building it does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharWallPosOnTower : MonoBehaviour
{
    [SerializeField] private WallPosType m_type;
    private void OnEnable()
    {
        BaseBuilding building = GetComponentInParent<BaseBuilding>();

        if (building == null) return;

        switch (m_type)
        {
            case WallPosType.NEIGHBOUR:
                building.SetWallPosToNeighbourList(new List<CharacterWallPosition>(GetComponentsInChildren<CharacterWallPosition>()));
                break;
            case WallPosType.NO_NEIGHBOUR:
                building.SetWallPosToNoNeighbourList(new List<CharacterWallPosition>(GetComponentsInChildren<CharacterWallPosition>()));
                break;
            default:
                break;
        }
    }

    public enum WallPosType
    {
        NEIGHBOUR,
        NO_NEIGHBOUR
    }
}
