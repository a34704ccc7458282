/*
 * Drives a boat with an A* RichAI agent back and forth along a BoatPath through a moving, parking
 * and parked state machine. Update waits a few frames, then Init takes the agent, sets the far end
 * of the path as the target and heads for node 1. While moving, each node reached within
 * NEXT_NODE_DISTANCE advances the node index in m_direction; at the last node the direction flips
 * and the boat returns toward node 0. There it slows into the parking spot, waits MAX_PARKED_TIME
 * seconds, flips direction again and restarts from node 1.
 */
using UnityEngine;

public class SimpleBoat : MonoBehaviour
{
    [SerializeField] private BoatPath m_boatPath;
    [SerializeField] private Transform m_boatParkingPosition;
    /// <summary>
    /// 1 walks toward the last path node; any other value is treated as the way back toward node 0.
    /// ChangeDirrection flips the sign.
    /// </summary>
    public float m_direction = 1;
    /// <summary>
    /// Distance in world units at which the current destination counts as reached and the next node
    /// is chosen.
    /// </summary>
    const float NEXT_NODE_DISTANCE = 3f;
    /// <summary>
    /// Seconds the boat stays PARKED before it sets off again.
    /// </summary>
    const float MAX_PARKED_TIME = 4;
    private SimpleBoatState m_state;
    /// <summary>
    /// End of the path the boat is heading for. UpdateMoving compares it with the agent's
    /// destination to tell the final node from intermediate ones.
    /// </summary>
    private Vector3 m_targetPosition;
    private Vector3 m_parkingPositionForwardAim;
    private Pathfinding.RichAI m_richAI;
    private float m_parkedTime;
    private bool m_inited;
    /// <summary>
    /// Frames counted down before Init. With 5, Init runs on the fifth Update: the counter goes 5
    /// to 4 on the first and 1 to 0 on the fifth.
    /// </summary>
    private int m_initDelay = 5;
    private int m_pathNodeID;
    /// <summary>
    /// Divisor in RotateTowardsAim; a larger value turns the boat more slowly.
    /// </summary>
    public float mul = 10;

    public void Init()
    {
        m_inited = true;
        m_richAI = GetComponent<Pathfinding.RichAI>();
        UpdateTargetPosition();
        m_parkingPositionForwardAim = m_boatParkingPosition.forward;
        m_state = SimpleBoatState.MOVING;
        // Node 1 is the first destination. Node 0 is only reached on the way back, where it leads
        // into parking.
        m_pathNodeID = 1;
        m_richAI.destination = m_boatPath.GetPathNodePosition(m_pathNodeID);
    }

    private void Update()
    {
        if (m_initDelay > 0) m_initDelay--;

        if (!m_inited && m_initDelay <= 0)
        {
            Init();
        }

        switch (m_state)
        {
            case SimpleBoatState.MOVING:
                {
                    UpdateMoving();
                }
                break;
            case SimpleBoatState.PARKING:
                {
                    UpdateParking();
                }
                break;
            case SimpleBoatState.PARKED:
                {
                    UpdateParked();
                }
                break;
        }
    }

    private void UpdateParking()
    {
        // Each frame the max speed drops by half of deltaTime and is floored at 0.5. Starting from
        // 1, it takes about one second to reach 0.5.
        if (m_richAI.maxSpeed > 0.5f)
        {
            m_richAI.maxSpeed -= Time.deltaTime / 2f;

            if (m_richAI.maxSpeed < 0.5f)
                m_richAI.maxSpeed = 0.5f;
        }

        // Here the destination is the parking position set when PARKING began.
        if (m_richAI.reachedDestination)
        {
            m_state = SimpleBoatState.PARKED;
            m_parkedTime = 0;
        }


    }

    private void UpdateParked()
    {
        m_parkedTime += Time.deltaTime;

        if (m_parkedTime > MAX_PARKED_TIME)
        {
            ChangeDirrection();

            m_state = SimpleBoatState.MOVING;
            // Speed goes back to 1 after the parking slowdown, and rotation speed goes from the
            // parking value of 20 back to 10.
            m_richAI.maxSpeed = 1;
            m_richAI.rotationSpeed = 10;
            m_pathNodeID = 1;
            m_richAI.destination = m_boatPath.GetPathNodePosition(m_pathNodeID);
        }
    }

    private void UpdateMoving()
    {
        if (m_richAI)
        {
            float targetDistance = Vector3.Distance(m_richAI.destination, transform.position);

            if (targetDistance < NEXT_NODE_DISTANCE)
            {
                // Destinations are assigned from the same node positions as the target, so this
                // comparison tells whether the boat is at an end of the path.
                if (m_richAI.destination == m_targetPosition)
                {
                    if (m_direction == 1)
                    {
                        // The direction flips first so that NextPathNode steps back toward node 0
                        // rather than staying clamped at the last node.
                        ChangeDirrection();

                        NextPathNode();
                    }
                    else
                    {
                        // On the way back the boat must come within 2 units of node 0, closer than
                        // NEXT_NODE_DISTANCE, before it switches to parking.
                        if (targetDistance < 2)
                        {
                            m_state = SimpleBoatState.PARKING;
                            m_richAI.rotationSpeed = 20;
                            m_richAI.destination = m_boatParkingPosition.position;
                        }

                    }
                }
                else
                {
                    NextPathNode();
                }
            }
        }
    }

    private void NextPathNode()
    {
        if (m_direction == 1)
        {
            // The index is clamped to the last node. With 5 nodes, index 4 stays 4.
            m_pathNodeID = Mathf.Min(m_pathNodeID + 1, m_boatPath.PathNodesCount() - 1);
        }
        else
        {
            // The index is clamped at node 0 so it never goes negative.
            m_pathNodeID = Mathf.Max(0, m_pathNodeID - 1);
        }

        m_richAI.destination = m_boatPath.GetPathNodePosition(m_pathNodeID);
    }

    private void ChangeDirrection()
    {
        m_direction = m_direction * -1;

        UpdateTargetPosition();
    }

    private void UpdateTargetPosition()
    {
        if (m_direction == 1)
        {
            m_targetPosition = m_boatPath.GetLastNodePosition();
        }
        else
        {
            m_targetPosition = m_boatPath.GetPathNodePosition(0);
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(transform.position, m_targetPosition);
        Gizmos.DrawWireSphere(m_targetPosition, 0.5f);

        if (m_richAI)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawLine(transform.position, m_richAI.destination);
            Gizmos.DrawWireSphere(m_richAI.destination, 0.5f);
        }
    }

    /// <summary>
    /// Yaws the boat about its local Y axis by the angle error scaled by deltaTime × speed / mul,
    /// and returns the error. For example, an error of 30 with speed 1, mul 10 and deltaTime 0.02
    /// turns it by 0.06 this frame.
    /// </summary>
    public float RotateTowardsAim(Vector3 aim, float speed = 1)
    {
        // This is the boat's forward direction in world space, including the transform's scale.
        Vector3 vaircraftZdir = transform.TransformVector(Vector3.forward);
        float vangle_err = HandyFunctions.AngleBetweenVector3(aim, vaircraftZdir);

        transform.Rotate(new Vector3(0, 1, 0), vangle_err * Time.deltaTime * speed / mul);

        return vangle_err;
    }
}
