/*
 * A gate's building level adds a door obstacle, a GateDoor and two alternative defence models.
 * After wall links are rebuilt, it connects its top and middle character wall positions in both
 * directions. TwoSideDeffence switches from the one-sided to the two-sided model.
 */
using UnityEngine;

public class GateLevel : BuildingLevel
{

    [SerializeField] private GameObject m_doorObstacle;

    [SerializeField] private GateDoor m_gateDoor;


    [SerializeField] private GameObject m_oneSide;
    [SerializeField] private GameObject m_twoSide;

    [SerializeField, Space(10f)]
    private CharacterWallPosition topPosition;

    [SerializeField]
    private CharacterWallPosition midPosition;

    public override void AfterWallLinksRebuilded()
    {
        // Unity's object-to-bool test skips the link when either position is unassigned or
        // destroyed.
        if (topPosition && midPosition)
        {
            // The link is added in both directions, so each position lists the other.
            topPosition.AddConnection(midPosition);
            midPosition.AddConnection(topPosition);
        }
    }

    public void TwoSideDeffence()
    {
        // Each model is optional; a missing one is simply skipped.
        if (m_oneSide)
            m_oneSide.SetActive(false);

        if (m_twoSide)
            m_twoSide.SetActive(true);
    }

    public GameObject doorObstacle { get { return m_doorObstacle; } }
    public GateDoor gateDoor { get { return m_gateDoor; } }
}
