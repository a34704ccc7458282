/*
 * Runs a guild builder that stays near its building until a job is flagged, walks to the flagged
 * building, repairs or builds it, and heads back once no job is left. Init adds a
 * move-near-building schedule that breaks off when a job appears, plus return, build and repair
 * schedules. After base.Init it trims the move-while-working schedule. SelectNewSchedule walks a
 * chain of conditions to choose among these, and OnExit removes BUILDER_24_7 and the builder
 * target.
 */
using UnityEngine;
using UnityEngine.AI;

public class GuildBuilderAgentBehavior : WorkerAgentBehavior
{
    public override void Init(BaseAgent m_agent)
    {
        BaseSchedule s = _MoveNearBuilding();
        // These interrupts end the idle moving as soon as a building needs building or repair, so
        // a new schedule gets selected.
        s.AddInterrupt(Conditions.HAVE_BUILDING_FOR_BUILDING);
        s.AddInterrupt(Conditions.HAVE_BUILDING_FOR_REPAIR);

        m_schedules.Add(s);
        m_schedules.Add(_ReturnToGuild());
        m_schedules.Add(_Building());
        m_schedules.Add(_Repair());

        base.Init(m_agent);

        // This runs after base.Init, so it acts on the schedule as base.Init leaves it, removing
        // its MoveToBuilding tasks.
        GetSchedule(ScheduleId.WORKER_MOVE_WHILE_WORKING).RemoveTaskType(MoveToBuilding.Instance());
    }

    public override void SelectNewSchedule()
    {
        m_newScheduleSet = false;

        if (!m_agent.HaveCondition(Conditions.RETURN_TO_WORK) && !m_agent.HaveCondition(Conditions.GO_HOME))
        {
            if (readyForWork)
            {
                // While ready, the builder idles near its building only when no job is flagged.
                // With a job flagged, nothing is set here and the base class decides.
                if (!m_agent.HaveCondition(Conditions.HAVE_BUILDING_FOR_REPAIR) && !m_agent.HaveCondition(Conditions.HAVE_BUILDING_FOR_BUILDING))
                {
                    SetSchedule(ScheduleId.MOVING_NEAR_BUILDING);
                }
            }
            else
            {
                // Example: not ready, not near the work place, not moving while working, work
                // place reachable and HAVE_BUILDING_FOR_REPAIR set gives WORKER_MOVE_TO_BUILDING.
                // Once GUILD_BUILDER_NEAR_WORKING_PLACE is set, the third branch picks REPAIR
                // instead.
                if (!m_agent.HaveCondition(Conditions.GUILD_BUILDER_NEAR_WORKING_PLACE) &&
                    !m_agent.HaveCondition(Conditions.WORKER_MOVE_WHILE_WORKING) &&
                    m_agent.HaveCondition(Conditions.WORKER_CAN_REACH_WORK_PLACE) &&
                    (m_agent.HaveCondition(Conditions.HAVE_BUILDING_FOR_REPAIR) || m_agent.HaveCondition(Conditions.HAVE_BUILDING_FOR_BUILDING)))
                {
                    SetSchedule(ScheduleId.WORKER_MOVE_TO_BUILDING);
                }
                else if (!m_agent.HaveCondition(Conditions.WORKER_MOVE_WHILE_WORKING) &&
                    m_agent.HaveCondition(Conditions.WORKER_CLOTHES_CHANGED) && 
                    !m_agent.HaveCondition(Conditions.HAVE_BUILDING_FOR_REPAIR) &&
                    !m_agent.HaveCondition(Conditions.HAVE_BUILDING_FOR_BUILDING) &&
                    m_agent.HaveCondition(Conditions.WORKER_CAN_REACH_WORK_PLACE))
                {
                    // This is chosen when clothes are changed, no job is flagged and the work
                    // place is reachable.
                    SetSchedule(ScheduleId.RETURN_TO_GUILD);
                }
                else if (m_agent.HaveCondition(Conditions.GUILD_BUILDER_NEAR_WORKING_PLACE) && !m_agent.HaveCondition(Conditions.WORKER_MOVE_WHILE_WORKING))
                {
                    // Repair wins over building when both flags are set.
                    if (m_agent.HaveCondition(Conditions.HAVE_BUILDING_FOR_REPAIR))
                    {
                        SetSchedule(ScheduleId.REPAIR);
                    }
                    else if (m_agent.HaveCondition(Conditions.HAVE_BUILDING_FOR_BUILDING))
                    {
                        SetSchedule(ScheduleId.BUILDING);
                    }
                }
            }
        }
        if (!m_newScheduleSet) { base.SelectNewSchedule(); }
    }

    public override void OnExit()
    {
        base.OnExit();

        m_agent.RemoveCondition(Conditions.BUILDER_24_7);

        (m_agent as WorkerAgent).ResetBuilderTarget();
    }

    protected BaseSchedule _ReturnToGuild()
    {
        // Starts from the move-to-building schedule and gives it the RETURN_TO_GUILD id. It adds
        // both job flags as interrupts, so a new job stops the walk back.
        BaseSchedule schedule = _MoveToBuilding();
        schedule.Init(ScheduleId.RETURN_TO_GUILD);
        schedule.AddInterrupts(Conditions.HAVE_BUILDING_FOR_BUILDING, Conditions.HAVE_BUILDING_FOR_REPAIR);
        return schedule;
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
