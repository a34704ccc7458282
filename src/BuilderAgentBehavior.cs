/*
 * Runs a builder on two schedules, repair and building, each followed by WaitNextBuildingForBuild
 * and stopped by WORKER_INTERRUPT. SelectNewSchedule chooses between them from agent conditions
 * and leaves other cases to WorkerAgentBehavior; OnExit drops the builder conditions and target.
 */
using UnityEngine;
using UnityEngine.AI;

public class BuilderAgentBehavior : WorkerAgentBehavior
{
    public override void Init(BaseAgent m_agent)
    {
        m_schedules.Add(_Building());
        m_schedules.Add(_Repair());

        base.Init(m_agent);
    }

    public override void SelectNewSchedule()
    {
        m_newScheduleSet = false;

        if (!m_agent.HaveCondition(Conditions.RETURN_TO_WORK) && !m_agent.HaveCondition(Conditions.GO_HOME) && readyForWork)
        {
            // Repair is checked first, so with both HAVE_BUILDING_FOR_REPAIR and
            // HAVE_BUILDING_FOR_BUILDING set the builder repairs. With neither set, nothing is
            // chosen here and the base class decides.
            if (m_agent.HaveCondition(Conditions.HAVE_BUILDING_FOR_REPAIR))
            {
                SetSchedule(ScheduleId.REPAIR);
            }
            else if (m_agent.HaveCondition(Conditions.HAVE_BUILDING_FOR_BUILDING))
            {
                SetSchedule(ScheduleId.BUILDING);
            }
        }

        if (!m_newScheduleSet) { base.SelectNewSchedule(); }
    }

    public override void OnExit()
    {
        base.OnExit();
        m_agent.RemoveCondition(Conditions.BUILDER);
        WorkerAgent workerAgent = (m_agent as WorkerAgent);

        // The target and both job flags are cleared together, so the next behavior starts without
        // a pending building job.
        workerAgent.ResetBuilderTarget();

        workerAgent.RemoveCondition(Conditions.HAVE_BUILDING_FOR_BUILDING);
        workerAgent.RemoveCondition(Conditions.HAVE_BUILDING_FOR_REPAIR);
    }

    protected BaseSchedule _Building()
    {
        BaseSchedule schedule = new BaseSchedule();
        schedule.Init(ScheduleId.BUILDING);
        schedule.AddTasks(Build.Instance(), WaitNextBuildingForBuild.Instance());
        schedule.AddInterrupts(Conditions.WORKER_INTERRUPT);
        return schedule;
    }

    protected BaseSchedule _Repair()
    {
        BaseSchedule schedule = new BaseSchedule();
        schedule.Init(ScheduleId.REPAIR);
        schedule.AddTasks(Repair.Instance(), WaitNextBuildingForBuild.Instance());
        schedule.AddInterrupts(Conditions.WORKER_INTERRUPT);
        return schedule;
    }
}
