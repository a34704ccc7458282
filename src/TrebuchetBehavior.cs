/// <summary>
/// Supplies the TOWER_SIEGE_ATTACK schedule that TowerSiegeBehavior selects: pick an enemy, rotate
/// toward it, attack, then reload. It has no interrupts and is added after the base idle schedule.
/// </summary>
public class TrebuchetBehavior : TowerSiegeBehavior
{
    public override void Init(BaseAgent agent)
    {
        base.Init(agent);
        m_schedules.Add(_TrebuchetAttack());
    }

    protected BaseSchedule _TrebuchetAttack()
    {
        BaseSchedule schedule = new BaseSchedule();
        schedule.Init(ScheduleId.TOWER_SIEGE_ATTACK);
        schedule.AddTasks((TrebuchetPickEnemy.Instance()), TrebuchetRotateToEnemy.Instance(), TrebuchetAttack.Instance(), TrebuchetRelaod.Instance());
        return schedule;
    }
}
