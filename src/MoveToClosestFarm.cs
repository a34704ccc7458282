/*
 * Sends a miller from a windmill at half speed to the miller point of a wheat farm in the
 * windmill's cell. The candidates are the built FARM_WHEAT buildings there, and one is picked at
 * random, not by distance. Update fails if the workplace or the chosen farm is dead or missing,
 * checking the farm before and after the base move step. An interrupt drops the MILLER condition
 * and restores normal speed.
 */
using System.Collections.Generic;
using UnityEngine;

public class MoveToClosestFarm : WorkerMove
{
    private WorkerAgent m_worker;
    private Windmill m_windmill;
    private FarmWheat m_farm;

    private List<FarmWheat> m_farms = new List<FarmWheat>();

    public static MoveToClosestFarm Instance()
    {
        return new MoveToClosestFarm();
    }

    public override void Enter(BaseAgent agent)
    {
        base.Enter(agent);

        m_farm = null;
        // Rebuilt on every Enter, so farms from an earlier run are not carried over.
        m_farms = new List<FarmWheat>();

        m_worker = agent as WorkerAgent;

        m_windmill = m_worker.workPlace as Windmill;

        m_worker.SetMoveSpeedMultiplier(0.5f);

        m_worker.PlayWalkAnim();

        FindFarm();

        GoToFarm();
    }

    public override TaskStatus Update(BaseAgent agent)
    {
        if(m_worker.IsWorkingBuildingDeadOrNull())
        {
            m_worker.ResetWork();
            return TaskStatus.FAILED;
        }

        if(IsFarmDead())
        {
            return TaskStatus.FAILED;
        }

        TaskStatus ts = base.Update(agent);
        
        if(m_farm == null || m_farm.dead)
        {
            return TaskStatus.FAILED;
        }

        return ts;
    }

    public override void OnInterrupt(BaseAgent agent)
    {
        agent.RemoveCondition(Conditions.MILLER);
        m_worker.SetMoveSpeedMultiplier(1f);
        base.OnInterrupt(agent);
    }

    public override void Exit(BaseAgent agent)
    {
        m_worker.SetMoveSpeedMultiplier(1f);
        base.Exit(agent);
    }

    private void FindFarm()
    {
        m_windmill.cell.buildings.FindAll(delegate (BaseBuilding x)
        { 
            return x.type == BuildingType.FARM_WHEAT && x.isBuild; 
        }).ForEach(delegate (BaseBuilding x)
        {
            m_farms.Add(x as FarmWheat);
        });
    }

    private void GoToFarm()
    {
        // With no built wheat farm, m_farm stays null and the first Update fails through
        // IsFarmDead.
        if (m_farms.Count == 0)
        {
            return;
        }

        // The integer form of Random.Range excludes the upper bound, so with 3 farms the index is
        // 0, 1 or 2.
        m_farm = m_farms[Random.Range(0, m_farms.Count)];

        if (m_farm == null)
        {
            return;
        }

        m_worker.SetTargetPos(m_farm.millerPoint.position, true);
        m_worker.PlayWalkAnim();
    }

    private bool IsFarmDead()
    {
        return m_farm == null || m_farm.dead;
    }
}
