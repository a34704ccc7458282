/*
 * Runs a miller with two schedules. One moves to the closest farm, takes wheat, moves to the
 * windmill and puts the wheat there; the other moves near its building. When ready and neither
 * returning to work nor going home, the miller works if WORKER_MILLER_HAVE_WHEAT_FARM is set and
 * otherwise stays near its building. Any other case goes to WorkerAgentBehavior, and OnExit
 * removes MILLER and the wheat-farm condition.
 */
using UnityEngine;
using UnityEngine.AI;

public class MillerAgentBehavior : WorkerAgentBehavior
{
    public override void Init(BaseAgent m_agent)
    {
        m_schedules.Add(_WorkAsMiller());
        m_schedules.Add(_MoveNearBuilding());

        base.Init(m_agent);
    }

    public override void SelectNewSchedule()
    {
        m_newScheduleSet = false;

        if (!m_agent.HaveCondition(Conditions.RETURN_TO_WORK) && !m_agent.HaveCondition(Conditions.GO_HOME) && readyForWork)
        {
            if (m_agent.HaveCondition(Conditions.WORKER_MILLER_HAVE_WHEAT_FARM))
            {
                SetSchedule(ScheduleId.WORK_AS_MILLER);
            }
            else
            {
                SetSchedule(ScheduleId.MOVING_NEAR_BUILDING);
            }
        }

        if (!m_newScheduleSet) { base.SelectNewSchedule(); }
    }

    public override void OnExit()
    {
        base.OnExit();

        m_agent.RemoveCondition(Conditions.MILLER);
        m_agent.RemoveCondition(Conditions.WORKER_MILLER_HAVE_WHEAT_FARM);
    }

    protected BaseSchedule _WorkAsMiller()
    {
        BaseSchedule schedule = new BaseSchedule();
        schedule.Init(ScheduleId.WORK_AS_MILLER);
        schedule.AddTasks(MoveToClosestFarm.Instance(), TakeWheat.Instance(), MoveToWindmill.Instance(), PutWheat.Instance());
        schedule.AddInterrupts(Conditions.WORKER_INTERRUPT);
        return schedule;
    }


}
