/*
 * Drives one crowd agent on top of a RichAI and an RVOController through a small state machine. A
 * density measure of agents in front of it decides when it stops and gives way. Each frame it
 * caches its position, refreshes neighbours and surface type on staggered timers, then runs the
 * MOVE, SLOW_DOWN, WAIT_FOR_PATH or STAND state. Init must run before the first Update, since it
 * supplies the shared agent list and the components. While waiting, a second static RVO controller
 * is switched on so that other agents treat this one as an obstacle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using Pathfinding.RVO;
using UnityEngine;

public class RvoTest : MonoBehaviour
{
    private RVOTestMain m_test;

    private RichAI m_richAI;

    public float m_zoneWidthTerrain = 3f;
    public float m_zoneWidthStairsAndWalls = 1f;
    public float m_agentsFindZoneLenght = 2f;
    /// <summary>
    /// Width of the forward detection box; UpdateSurfaceType replaces it with the terrain or the
    /// stairs-and-walls width.
    /// </summary>
    private float m_agentsFindZoneWidth = 2f;
    private float m_halfZoneWidth = 1f;
    private Vector3 m_cachedPos;

    public float m_updateNeighboursTime;
    /// <summary>
    /// Neighbour scans repeat at this interval; Init picks a random first delay so agents spread
    /// their scans over different frames.
    /// </summary>
    private const float MAX_UPDATE_NEIGHBOURS_TIME = 0.33f;

    public List<RvoTest> m_neighbours = new List<RvoTest>();

    public bool m_debugFlag;

    private RVOController m_rvo;
    [SerializeField]
    private RVOController m_staticRvo;

    public enum StateType
    { MOVE, SLOW_DOWN, STAND, WAIT_FOR_PATH }

    /// <summary>
    /// Fraction of the detection box covered by neighbours' RVO discs; it can exceed 1 because
    /// whole disc areas are summed even when discs overlap or cross the box edge.
    /// </summary>
    public float m_accupiedZonePrc;

    public StateType m_state = StateType.STAND;

    /// <summary>
    /// Grace time after resuming during which MOVE does not stop again.
    /// </summary>
    private float m_noStopTime;

    private SurfaceType m_surfaceType;

    private float m_timeToUpdateSurfaceTime;

    /// <summary>
    /// Holds up to the last three occupation samples, oldest first.
    /// </summary>
    public List<float> m_lastSecondOccupations = new List<float>();

    private float lastSecondOccupations
    {
        get
        {
            // Before the first scan the list is empty, so this yields 0/0, which is NaN and
            // compares false against 0.
            return m_lastSecondOccupations.Sum() / m_lastSecondOccupations.Count;
        }
    }

    public void Init(RVOTestMain test)
    {
        m_test = test;

        m_richAI = GetComponent<RichAI>();
        m_rvo = GetComponent<RVOController>();

        // The static controller starts off and represents the agent only while it waits.
        m_staticRvo.enabled = false;

        m_updateNeighboursTime = UnityEngine.Random.Range(0f, MAX_UPDATE_NEIGHBOURS_TIME);
        m_halfZoneWidth = m_agentsFindZoneWidth / 2f;
        m_richAI.slowWhenNotFacingTarget = true;

        m_timeToUpdateSurfaceTime = UnityEngine.Random.Range(0f, 0.5f);

        // RichAI does not write the transform until a WAIT_FOR_PATH exit sets these back to true.
        m_richAI.updatePosition = false;
        m_richAI.updateRotation = false;
    }

    public void SetTarget(Vector3 pos)
    {
        m_richAI.destination = pos;
    }

    public void Update()
    {
        // Other agents read this cached value during their own Update, so they see this frame's or
        // last frame's position depending on update order.
        m_cachedPos = transform.position;

        UpdateNeighbours();
        UpdateSurfaceType();

        switch (m_state)
        {
            case StateType.MOVE:

                if (m_richAI.reachedEndOfPath)
                {
                    // Locking the controller on arrival makes the agent stand still for avoidance
                    // purposes.
                    m_rvo.locked = true;
                    m_state = StateType.STAND;
                }
                else
                {
                    m_noStopTime -= Time.deltaTime;

                    Vector3 aim = transform.forward;
                    // Speed ratio, for example 0.5 at half of maxSpeed.
                    float ratio = m_richAI.velocity.magnitude / m_richAI.maxSpeed;

                    Vector3 desireDir = (m_richAI.steeringTarget - position).normalized;

                    steerDot = Vector3.Dot(aim, desireDir);
                    velocityDot = Vector3.Dot(m_richAI.velocity.normalized, aim);

                    // Below 0.95, about 18 degrees off the steering target, the agent turns itself
                    // toward its velocity instead of letting RichAI rotate it.
                    if (steerDot < 0.95f)
                    {
                        m_richAI.updateRotation = false;

                        RotateTowardsAim(m_richAI.velocity, 10f);
                    }
                    else
                        m_richAI.updateRotation = true;

                    m_rotatingTowardsSteer = !m_richAI.updateRotation;

                    // After the grace time, the agent stops if it is slow with anything ahead
                    // (ratio under 0.75 and a positive mean occupation) or nearly stalled (ratio
                    // under 0.1 regardless of crowding).
                    if (m_noStopTime < 0f)
                    {
                        if ((ratio < 0.75f && lastSecondOccupations > 0f) || ratio < 0.1f)
                        {
                            m_richAI.isStopped = true;
                            m_state = StateType.SLOW_DOWN;
                            m_richAI.updateRotation = false;
                        }
                    }
                }
               break;

            case StateType.SLOW_DOWN:

                // Once nearly still, RichAI keeps simulating without moving the transform, and the
                // static controller makes this agent an obstacle to others.
                if (m_richAI.velocity.magnitude < 0.12f)
                {
                    m_richAI.isStopped = false;
                    m_richAI.updatePosition = false;
                    m_staticRvo.enabled = true;

                    m_state = StateType.WAIT_FOR_PATH;
                    m_richAI.slowWhenNotFacingTarget = false;

                    m_timeInWaitForPath = 0f;
                }

                break;

            case StateType.WAIT_FOR_PATH:

                RotateTowardsPosition(m_richAI.destination, 3f);

                // RichAI's simulated position drifts away from the unmoving transform; once the
                // helper's measure of that gap passes 0.5, the simulation is snapped back to the
                // transform and movement resumes with 2 seconds of grace.
                if (HandyFunctions.Distance2BetweenVector3(position, m_richAI.position) > 0.5f)
                {
                    m_state = StateType.MOVE;
                    m_richAI.Teleport(position, true);

                    m_richAI.updatePosition = true;
                    m_richAI.updateRotation = true;
                    m_richAI.slowWhenNotFacingTarget = true;

                    m_staticRvo.enabled = false;

                    m_noStopTime = 2f;
                }

                break;

            case StateType.STAND:

                // When RichAI no longer reports reaching the end of its path, the controller is
                // unlocked and MOVE resumes.
                if (!m_richAI.reachedEndOfPath)
                {
                    m_rvo.locked = false;
                    m_state = StateType.MOVE;
                }

                break;
        }

        // Debug keys, read in every agent's Update: T sets half speed, R normal speed and Y pause.
        if (Input.GetKeyDown(KeyCode.T))
            Time.timeScale = .5f;
        else if (Input.GetKeyDown(KeyCode.R))
            Time.timeScale = 1f;
        else if (Input.GetKeyDown(KeyCode.Y))
            Time.timeScale = 0f;


    }

    private void UpdateNeighbours()
    {
        m_updateNeighboursTime -= Time.deltaTime;

        if (m_test != null && m_updateNeighboursTime < 0f)
        {
            m_updateNeighboursTime = MAX_UPDATE_NEIGHBOURS_TIME;

            float maxDist = Mathf.Max(m_agentsFindZoneWidth, m_agentsFindZoneLenght);

            m_neighbours.Clear();

            for (int i = 0; i < m_test.agents.Count; i++)
            {
                RvoTest test = m_test.agents[i];

                Vector3 relativePos = test.position - transform.position;

                // Coarse pass: an axis-aligned square of half-size maxDist, ignoring agents more
                // than 0.5 above or below. An agent at exactly this position, such as this one if
                // it is listed, fails the later z > 0 test.
                bool candidate = Mathf.Abs(relativePos.x) < maxDist && Mathf.Abs(relativePos.z) < maxDist && Mathf.Abs(relativePos.y) < 0.5f;

                if (candidate)
                    m_neighbours.Add(test);
            }

            float totalArea = 0f;

            for (int i = 0; i < m_neighbours.Count; i++)
            {
                RvoTest test = m_neighbours[i];

                Vector3 relativePos = transform.InverseTransformPoint(test.position);

                // Fine pass in local space: a box m_halfZoneWidth to each side and
                // m_agentsFindZoneLenght ahead. The i-- after RemoveAt keeps the loop from
                // skipping the next entry.
                bool candidate = relativePos.x < m_halfZoneWidth && relativePos.x > -m_halfZoneWidth && relativePos.z < m_agentsFindZoneLenght && relativePos.z > 0f;
                        
                if (candidate)
                    totalArea += Mathf.PI * test.rvoRadius * test.rvoRadius;
                else
                {
                    m_neighbours.RemoveAt(i);
                    i--;
                }
            }

            // Example: width 2 and length 2 give an area of 4; one neighbour of radius 0.5 covers
            // pi*0.25, about 0.785, so occupation is about 0.196.
            float sqArea = m_agentsFindZoneLenght * m_agentsFindZoneWidth;

            m_accupiedZonePrc = totalArea / sqArea;

            m_lastSecondOccupations.Add(m_accupiedZonePrc);

            int maxLastValues = 3;

            // Keeps at most 3 samples, about one second of history at the 0.33 interval.
            if (m_lastSecondOccupations.Count > maxLastValues)
                m_lastSecondOccupations.RemoveAt(0);
        }
    }

    private void UpdateSurfaceType()
    {
        m_timeToUpdateSurfaceTime -= Time.deltaTime;

        if (m_timeToUpdateSurfaceTime < 0f)
        {
            // Resetting to 0 rather than to a period makes the check run on every frame after the
            // first random delay.
            m_timeToUpdateSurfaceTime = 0f;

            // At a height of exactly 0.1 neither branch runs, and the width stays as before.
            if (transform.position.y < 0.1f)
            {
                m_surfaceType = SurfaceType.TERRAIN;
                m_agentsFindZoneWidth = m_zoneWidthTerrain;
            }
            else if (transform.position.y > 0.1f)
            {
                m_surfaceType = SurfaceType.WALLS;

                m_agentsFindZoneWidth = m_zoneWidthStairsAndWalls;
            }

            m_halfZoneWidth = m_agentsFindZoneWidth / 2f;
        }
    }

    private void OnDrawGizmosSelected()
    {
        // Outlines the fine-pass detection box in the agent's local space.
        Vector3 tl = transform.TransformPoint(new Vector3(-m_agentsFindZoneWidth / 2f, 0f, 0f));
        Vector3 tr = transform.TransformPoint(new Vector3(+m_agentsFindZoneWidth / 2f, 0f, 0f));
        Vector3 br = transform.TransformPoint(new Vector3(-m_agentsFindZoneWidth / 2f, 0f, m_agentsFindZoneLenght));
        Vector3 bl = transform.TransformPoint(new Vector3(+m_agentsFindZoneWidth / 2f, 0f, m_agentsFindZoneLenght));

        Gizmos.color = Color.white;

        Gizmos.DrawLine(tl, tr);
        Gizmos.DrawLine(tr, bl);
        Gizmos.DrawLine(bl, br);
        Gizmos.DrawLine(br, tl);

        Gizmos.color = Color.green;

        foreach (RvoTest test in m_neighbours)
            Gizmos.DrawWireSphere(test.position, 0.2f);

        Gizmos.color = Color.blue;
        Gizmos.DrawLine(position, m_richAI.steeringTarget);

        Gizmos.color = Color.red;
        Gizmos.DrawLine(position, position + m_richAI.velocity.normalized * 2f);

        Gizmos.color = Color.magenta;
        Gizmos.DrawLine(position, m_richAI.destination);
        Gizmos.DrawWireSphere(m_richAI.destination, 0.3f);
    }

    public void RotateTowardsPosition(Vector3 target, float speed = 10f)
    {
        RotateTowardsAim(target - position, speed);
    }

    public void RotateTowardsAim(Vector3 aim, float speed = 10f)
    {
        Vector3 curAim = new Vector3(aim.x, 0f, aim.z);
        // RotateTowards takes its step in radians, so speed is in radians per second; the aim is
        // flattened to the horizontal plane first.
        Vector3 newAim = Vector3.RotateTowards(transform.forward, curAim, Time.deltaTime * speed, 0f);

        transform.rotation = Quaternion.LookRotation(newAim);
    }

    public Vector3 position => m_cachedPos;

    public float rvoRadius => m_rvo.radius;

    /// <summary>
    /// Public for inspection: dot products from the last MOVE frame and whether the agent turned
    /// itself.
    /// </summary>
    public float steerDot;
    public float velocityDot;
    public bool m_rotatingTowardsSteer;
    public float m_timeInWaitForPath;
}
