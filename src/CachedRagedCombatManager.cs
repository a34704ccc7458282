using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Answers whether an arrow shot from one place can reach another, following the arc that
/// Agent.GetArrowShotForce gives an arrow (horizontal speed arrowSpeed, flight time = distance /
/// speed, gravity from Physics). An arc that hits the ground or a building wall on the way is
/// tried again slower, which lobs the arrow higher, down to half the speed. Results are cached by
/// shooter cell (one unit, with its height and the arrow speed) and target cell, and dropped
/// whenever a building is placed.
/// </summary>
public class CachedRagedCombatManager
{
    private const float CELL_SIZE = 1f;
    private const int ARC_STEPS = 8;
    /// <summary>
    /// Height of the bow and of the aim point above the feet, for calls that pass feet positions.
    /// </summary>
    private const float ARROW_HEIGHT = 1f;
    /// <summary>
    /// Hits this near either end are the shooter's own spot and the ground under the target.
    /// </summary>
    private const float END_IGNORE_DISTANCE = 0.5f;
    private static readonly float[] SPEED_MULTIPLIERS = { 1f, 0.75f, 0.5f };

    private static CachedRagedCombatManager m_instance;
    public static CachedRagedCombatManager instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new CachedRagedCombatManager();
            }
            return m_instance;
        }
    }

    private Dictionary<(int, int, int, float), CanStartRangedCombatCashedList> m_calculations = new Dictionary<(int, int, int, float), CanStartRangedCombatCashedList>();
    private int m_obstaclesMask = -1;

    public bool CanStartRangedCombatBetweenPositions(Vector3 from, Vector3 to, float arrowSpeed)
    {
        float usedArrowSpeed;
        return CanStartRangedCombatBetweenPositions(from + Vector3.up * ARROW_HEIGHT, to + Vector3.up * ARROW_HEIGHT, to, arrowSpeed, out usedArrowSpeed);
    }

    /// <summary>
    /// usedArrowSpeed is the speed whose arc is free (arrowSpeed itself when the shot fails).
    /// enemyTargetPos picks the cache entry; the arc runs to target.
    /// </summary>
    public bool CanStartRangedCombatBetweenPositions(Vector3 arrowPos, Vector3 target, Vector3 enemyTargetPos, float arrowSpeed, out float usedArrowSpeed)
    {
        var source = (Mathf.RoundToInt(arrowPos.x / CELL_SIZE), Mathf.RoundToInt(arrowPos.y / CELL_SIZE), Mathf.RoundToInt(arrowPos.z / CELL_SIZE), arrowSpeed);
        Vector2Int targetCell = new Vector2Int(Mathf.RoundToInt(enemyTargetPos.x / CELL_SIZE), Mathf.RoundToInt(enemyTargetPos.z / CELL_SIZE));

        CanStartRangedCombatCashedList list;
        if (!m_calculations.TryGetValue(source, out list))
        {
            list = new CanStartRangedCombatCashedList();
            m_calculations.Add(source, list);
        }

        CanStartRangedCombatCached calculation = list.HaveCalculation(targetCell);
        if (calculation == null)
        {
            bool flag = false;
            bool haveBuilding = false;
            float speed = arrowSpeed;
            foreach (float multiplier in SPEED_MULTIPLIERS)
            {
                if (IsArcFree(arrowPos, target, arrowSpeed * multiplier, out haveBuilding))
                {
                    flag = true;
                    speed = arrowSpeed * multiplier;
                    break;
                }
            }
            list.Add(targetCell, flag, speed, haveBuilding);
            calculation = list.HaveCalculation(targetCell);
        }

        usedArrowSpeed = calculation.arrowSpeed;
        return calculation.flag;
    }

    public void ClearCalculations()
    {
        m_calculations.Clear();
    }

    /// <summary>
    /// blockedByBuilding tells whether what stops the arc is a building.
    /// </summary>
    private bool IsArcFree(Vector3 from, Vector3 to, float arrowSpeed, out bool blockedByBuilding)
    {
        blockedByBuilding = false;

        Vector3 flat = to - from;
        flat.y = 0;
        float distance = flat.magnitude;
        if (distance < END_IGNORE_DISTANCE || arrowSpeed <= 0)
        {
            return true;
        }

        if (m_obstaclesMask == -1)
        {
            m_obstaclesMask = LayerMask.GetMask(Consts.LAYER_FLOOR, Consts.LAYER_BUILDINGS_COLLISIONS);
        }

        float time = distance / arrowSpeed;
        float gravity = -Physics.gravity.y;
        float verticalSpeed = gravity * time / 2f + (to.y - from.y) / time;
        Vector3 horizontalVelocity = flat / time;

        Vector3 prev = from;
        for (int i = 1; i <= ARC_STEPS; i++)
        {
            float t = time * i / ARC_STEPS;
            Vector3 point = from + horizontalVelocity * t + Vector3.up * (verticalSpeed * t - gravity * t * t / 2f);
            Vector3 segment = point - prev;

            foreach (RaycastHit hit in Physics.RaycastAll(new Ray(prev, segment), segment.magnitude, m_obstaclesMask))
            {
                if (IsPassableHit(hit, from, to))
                {
                    continue;
                }
                blockedByBuilding = hit.collider.GetComponentInParent<BaseBuilding>() != null;
                return false;
            }
            prev = point;
        }
        return true;
    }

    /// <summary>
    /// Passable: hits at either end, wall battlements (arrows may fly through them), and the
    /// shooter's or the target's own building.
    /// </summary>
    private bool IsPassableHit(RaycastHit hit, Vector3 from, Vector3 to)
    {
        if (Vector3.Distance(hit.point, from) < END_IGNORE_DISTANCE || Vector3.Distance(hit.point, to) < END_IGNORE_DISTANCE)
        {
            return true;
        }

        if (hit.collider.GetComponent<WallArrowDeffence>() != null)
        {
            return true;
        }

        BaseBuilding building = hit.collider.GetComponentInParent<BaseBuilding>();
        return building != null && (building.IsPointInCombatSize(from) || building.IsPointInCombatSize(to));
    }
}
