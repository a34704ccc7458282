/*
 * Runs a worker that resurrects dead warriors. Init adds a move-near-building schedule that breaks
 * off when THERE_ARE_SOME_DEAD_WARRIORS is set, plus a resurrect schedule. When the worker is
 * ready and neither returning to work nor going home, it resurrects while that condition holds and
 * otherwise stays near its building. Other cases go to WorkerAgentBehavior.
 */
using UnityEngine;
using UnityEngine.AI;

public class PristAgentBehavior : WorkerAgentBehavior
{
    public override void Init(BaseAgent m_agent)
    {
        BaseSchedule s = _MoveNearBuilding();
        // This interrupt ends the idle moving once dead warriors appear, so the next selection
        // picks RESURRECT_WARRIOR.
        s.AddInterrupt(Conditions.THERE_ARE_SOME_DEAD_WARRIORS);

        m_schedules.Add(s);
        m_schedules.Add(_ResurrectWarrior());

        base.Init(m_agent);
    }

    public override void SelectNewSchedule()
    {
        m_newScheduleSet = false;

        if (!m_agent.HaveCondition(Conditions.RETURN_TO_WORK) && !m_agent.HaveCondition(Conditions.GO_HOME) && readyForWork)
        {
            if (m_agent.HaveCondition(Conditions.THERE_ARE_SOME_DEAD_WARRIORS))
            {
                SetSchedule(ScheduleId.RESURRECT_WARRIOR);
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
    }

    protected BaseSchedule _ResurrectWarrior()
    {
        BaseSchedule schedule = new BaseSchedule();
        schedule.Init(ScheduleId.RESURRECT_WARRIOR);
        schedule.AddTasks(ResurrectWarrior.Instance());
        schedule.AddInterrupts(Conditions.WORKER_INTERRUPT);
        return schedule;
    }

}
