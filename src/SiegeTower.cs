/*
 * Siege tower built on the ladder logic, with its own near-building type and random arrow aim
 * points around its body.
 */
using UnityEngine;

public class SiegeTower : SiegeLadderBase
{
    private float m_height = 4.2f;

    public override Vector3 GetArrowTarget(){
        // Offsets spread across the combat size on x and z around the tower and up to m_height
        // above its position.
        Vector3 offset = new Vector3(Random.Range(0, m_combatSizeX)- m_combatSizeX/2, Random.Range(0, m_height), Random.Range(0, m_combatSizeZ) - m_combatSizeZ/2);

        return transform.position + offset;
    }

    public override NearBuildingPositionType nearBuildingPositionType{
        get{
            return NearBuildingPositionType.SIEGE_TOWER;
        }
    }
}
