/*
 * Gives a fisher one schedule: move to the fishing place, then fish, stopped by WORKER_INTERRUPT.
 * FISHING is chosen only when the worker is ready and neither RETURN_TO_WORK nor GO_HOME holds.
 * m_newScheduleSet is cleared first so the closing check reflects only this call, and any other
 * case goes to WorkerAgentBehavior.
 */
using UnityEngine;
using UnityEngine.AI;

public class FisherAgentBehavior : WorkerAgentBehavior
{
    public override void Init(BaseAgent m_agent)
    {
        m_schedules.Add(_Fishing());

        base.Init(m_agent);
    }

    public override void SelectNewSchedule()
    {
        m_newScheduleSet = false;

        if(!m_agent.HaveCondition(Conditions.RETURN_TO_WORK) && !m_agent.HaveCondition(Conditions.GO_HOME) && readyForWork)
        {
            SetSchedule(ScheduleId.FISHING);
        }

        if (!m_newScheduleSet) { base.SelectNewSchedule(); }
    }

    public override void OnExit()
    {
        base.OnExit();
    }

    protected BaseSchedule _Fishing()
    {
        BaseSchedule schedule = new BaseSchedule();
        schedule.Init(ScheduleId.FISHING);
        schedule.AddTasks(MoveToFishingPlace.Instance(), Fishing.Instance());
        schedule.AddInterrupts(Conditions.WORKER_INTERRUPT);
        return schedule;
    }


}
