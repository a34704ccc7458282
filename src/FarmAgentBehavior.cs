/*
 * Gives a farm worker one schedule: move to a point near the farm, then look at an animal there,
 * stopped by WORKER_INTERRUPT. It is chosen whenever readyForWork holds, with no check of
 * RETURN_TO_WORK or GO_HOME; in every other case WorkerAgentBehavior decides.
 */
using UnityEngine;
using UnityEngine.AI;

public class FarmAgentBehavior : WorkerAgentBehavior
{
    public override void Init(BaseAgent m_agent)
    {
        m_schedules.Add(_Farming());

        base.Init(m_agent);
    }

    public override void SelectNewSchedule()
    {
        if(readyForWork)
        {
            SetSchedule(ScheduleId.ANIMAL_FARMING);
        }

        if (!m_newScheduleSet) { base.SelectNewSchedule(); }
    }

    public override void OnExit()
    {
        base.OnExit();
    }

    protected BaseSchedule _Farming()
    {
        BaseSchedule schedule = new BaseSchedule();
        schedule.Init(ScheduleId.ANIMAL_FARMING);
        schedule.AddTasks(MoveToPointNearFarm.Instance(), LookAtAnimalOnFarm.Instance());
        schedule.AddInterrupts(Conditions.WORKER_INTERRUPT);
        return schedule;
    }


}
