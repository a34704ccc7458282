/*
 * Gives a city trader one schedule: go to the trading place, then trade, stopped by
 * WORKER_INTERRUPT. It is chosen whenever readyForWork holds, with no check of RETURN_TO_WORK or
 * GO_HOME; otherwise WorkerAgentBehavior picks the schedule.
 */
using UnityEngine;
using UnityEngine.AI;

public class CityTraderAgentBehavior : WorkerAgentBehavior
{
    public override void Init(BaseAgent m_agent)
    {
        m_schedules.Add(_Trade());

        base.Init(m_agent);
    }

    public override void SelectNewSchedule()
    {
        if(readyForWork)
        {
            SetSchedule(ScheduleId.TRADE_IN_MARKET);
        }

        if (!m_newScheduleSet) { base.SelectNewSchedule(); }
    }

    protected BaseSchedule _Trade()
    {
        BaseSchedule schedule = new BaseSchedule();
        schedule.Init(ScheduleId.TRADE_IN_MARKET);
        schedule.AddTasks(GoToTradingPlace.Instance(), Trade.Instance());
        schedule.AddInterrupts(Conditions.WORKER_INTERRUPT);
        return schedule;
    }

}
