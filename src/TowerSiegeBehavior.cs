/// <summary>
/// Chooses between attacking and idling for an agent on BaseAIBehavior: TOWER_SIEGE_ATTACK while
/// HAVE_ENEMIES_IN_ATTACK_RADIUS holds, TOWER_SIEGE_IDLE otherwise. Init adds only the idle
/// schedule, which that same condition interrupts; the attack schedule is not added in this class.
/// </summary>
public class TowerSiegeBehavior : BaseAIBehavior
{
    public override void Init(BaseAgent agent)
    {
        // Here base.Init runs before the idle schedule is added, the reverse of the worker
        // behaviors.
        base.Init(agent);
        m_schedules.Add(_TowerSiegeIdle());
    }

    public override void SelectNewSchedule()
    {
        if(m_agent.HaveCondition(Conditions.HAVE_ENEMIES_IN_ATTACK_RADIUS))
        {
            SetSchedule(ScheduleId.TOWER_SIEGE_ATTACK);
        }
        else
        {
            SetSchedule(ScheduleId.TOWER_SIEGE_IDLE);
        }
        if (!m_newScheduleSet) { base.SelectNewSchedule(); }
    }
    protected BaseSchedule _TowerSiegeIdle()
    {
        BaseSchedule schedule = new BaseSchedule();
        schedule.Init(ScheduleId.TOWER_SIEGE_IDLE);
        schedule.AddTasks((TowerSiegeIdle.Instance()));
        schedule.AddInterrupts(Conditions.HAVE_ENEMIES_IN_ATTACK_RADIUS);
        return schedule;
    }
}
