/*
 * Runs a miner that moves to its mine, mines there, and carries resources to its building when
 * NEED_MOVE_RESOURCE_TO_BUILDING is set. Init adds the moving and mining schedules, then picks a
 * cart from the work place type. SelectNewSchedule chooses carrying first, mining when near the
 * mine, and moving to the mine otherwise. OnExit clears these conditions, resets the mining place
 * and destroys the cart.
 */
using UnityEngine;
using UnityEngine.AI;

public class MinerAgentBehavior : WorkerAgentBehavior
{
    public override void Init(BaseAgent m_agent)
    {
        m_schedules.Add(_MoveToMine());
        m_schedules.Add(_Mining());

        base.Init(m_agent);

        WorkerAgent workerAgent = m_agent as WorkerAgent;
        // This is read after base.Init. A MINING_GOLD work place gives a gold cart, and any other
        // type gives a stone cart.
        if (workerAgent.workPlace.type == BuildingType.MINING_GOLD)
        {
            workerAgent.SetCartType(WorkerCartType.GOLD);
        }
        else
        {
            workerAgent.SetCartType(WorkerCartType.STONE);
        }
    }

    public override void SelectNewSchedule()
    {
        m_newScheduleSet = false;

        if (!m_agent.HaveCondition(Conditions.RETURN_TO_WORK) && !m_agent.HaveCondition(Conditions.GO_HOME) && readyForWork)
        {
            // Example: a miner standing at the mine with NEED_MOVE_RESOURCE_TO_BUILDING set still
            // gets WORKER_MOVE_TO_BUILDING, because carrying is checked first.
            if (m_agent.HaveCondition(Conditions.NEED_MOVE_RESOURCE_TO_BUILDING))
            {
                SetSchedule(ScheduleId.WORKER_MOVE_TO_BUILDING);
            }
            else if (m_agent.HaveCondition(Conditions.WORKER_MINER_NEAR_MINE))
            {
                SetSchedule(ScheduleId.MINING);
            }
            else
            {
                SetSchedule(ScheduleId.MOVE_TO_MINE);
            }
        }

        if (!m_newScheduleSet) { base.SelectNewSchedule(); }
    }

    public override void OnExit()
    {
        base.OnExit();
        m_agent.RemoveCondition(Conditions.WORKER_MINER_NEAR_MINE);
        m_agent.RemoveCondition(Conditions.NEED_MOVE_RESOURCE_TO_BUILDING);

        WorkerAgent workerAgent = (m_agent as WorkerAgent);

        workerAgent.ResetMiningPlace();

        workerAgent.DestroyCart();
    }

    protected BaseSchedule _MoveToMine()
    {
        BaseSchedule schedule = new BaseSchedule();
        schedule.Init(ScheduleId.MOVE_TO_MINE);
        schedule.AddTasks(MoveToMine.Instance());
        schedule.AddInterrupts(Conditions.WORKER_INTERRUPT);
        return schedule;

    }
    protected BaseSchedule _Mining()
    {
        BaseSchedule schedule = new BaseSchedule();
        schedule.Init(ScheduleId.MINING);
        schedule.AddTasks(Mining.Instance());
        schedule.AddInterrupts(Conditions.WORKER_INTERRUPT);
        return schedule;
    }
}
