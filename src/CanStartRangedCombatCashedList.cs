/*
 * Caches CanStartRangedCombatCached results by grid target in a list that callers fill with Add,
 * query with HaveCalculation and empty with ClearCalculations.
 */
using System.Collections.Generic;
using UnityEngine;

public class CanStartRangedCombatCashedList
{
    System.Collections.Generic.List<CanStartRangedCombatCached> m_calculations = new List<CanStartRangedCombatCached>();


    /// <summary>
    /// Add does not check for an existing entry, so a repeated target is stored twice.
    /// </summary>
    public void Add(Vector2Int target, bool flag, float arrowSpeed, bool haveBuilding)
    {
        CanStartRangedCombatCached calc = new CanStartRangedCombatCached();
        calc.Init(target, flag, arrowSpeed, haveBuilding);
        m_calculations.Add(calc);
    }

    public void ClearCalculations()
    {
        m_calculations.Clear();
    }
    /// <summary>
    /// Linear search returning the first entry whose target matches, or null when none does; later
    /// duplicates are never found.
    /// </summary>
    public CanStartRangedCombatCached HaveCalculation(Vector2Int target)
    {
        for (int i = 0; i < m_calculations.Count; i++)
        {
            CanStartRangedCombatCached calc = m_calculations[i];
            if (calc.target.Equals(target))
            {
                return calc;
            }
        }
        return null;
    }

    public bool haveCalculations
    {
        get
        {
            return m_calculations.Count > 0;
        }
    }

    /// <summary>
    /// Returns a new list of targets in insertion order, duplicates included.
    /// </summary>
    public List<Vector2Int> TargetList()
    {
        List<Vector2Int> targets = new List<Vector2Int>();

        for (int i = 0; i < m_calculations.Count; i++)
        {
            targets.Add(m_calculations[i].target);
        }

        return targets;
    }
}
