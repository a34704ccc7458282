/*
 * Collects the CloseShotPosition of each direct child on Start and flags the positions listed as
 * perimeter. GetClosestPosition then picks the free spot nearest to a target, optionally only from
 * the perimeter list and within an angle. Each child must carry a CloseShotPosition for the search
 * to work.
 */
using System.Collections.Generic;
using UnityEngine;

public class CloseShotPositionManager : MonoBehaviour
{
    public float m_radius = 5;
    List<CloseShotPosition> m_positions = new List<CloseShotPosition>();
    public List<CloseShotPosition> m_perimeterPositions;

    void Start()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            m_positions.Add(transform.GetChild(i).GetComponent<CloseShotPosition>());
        }
        foreach (var position in m_perimeterPositions)
        {
            position.inPerimeter = true;
        }
    }

    void Update()
    {

    }



    /// <summary>
    /// Returns null when no unoccupied position qualifies, and on equal distances it keeps the
    /// earlier one. When maxAngle is above zero, a position is skipped if its direction from the
    /// manager differs from the direction to the target by more than maxAngle, as measured by
    /// HandyFunctions.AngleBetweenVector3.
    /// </summary>
    public CloseShotPosition GetClosestPosition(Vector3 target, bool inPerimeter = false, float maxAngle = -1)
    {
        CloseShotPosition closestPosition = null;
        float closestDistance = -1;

        List<CloseShotPosition> positions = m_positions;
        if (inPerimeter)
        {
            positions = m_perimeterPositions;
        }

        Vector3 dirrectionToTarget = target - transform.position;

        foreach (var position in positions)
        {
            if (!position.occupied)
            {
                float distance = Vector3.Distance(target, position.transform.position);
                bool m_rightAngle = true;
                if (maxAngle > 0)
                {
                    if (Mathf.Abs(HandyFunctions.AngleBetweenVector3(position.transform.position - transform.position, dirrectionToTarget)) > maxAngle)
                    {
                        m_rightAngle = false;
                    }
                }

                if ((closestPosition == null || distance < closestDistance) && m_rightAngle)
                {
                    closestPosition = position;
                    closestDistance = distance;
                }
            }
        }

        return closestPosition;
    }
}
