/*
 * Adapts the combat schedule set for siege units. BaseSiegeBehavior replaces stand and move with
 * versions that react to enemies and buildings, and adds SIEGE_CANT_MOVE as both an interrupt and
 * a main interruption. LadderSiegeBehavior checks an inactive state before everything else and
 * keeps ladders at the wall. TowerBallistaBehavior adds a pick, rotate, attack and reload
 * schedule.
 */
using UnityEngine;
using UnityEngine.Scripting;


public class BaseSiegeBehavior : CombatAgentBehavior
{
    public override void Init(BaseAgent m_agent)
    {
        base.Init(m_agent);
        RemoveSchedule(ScheduleId.STAND);
        RemoveSchedule(ScheduleId.MOVE);
        m_schedules.Add(_SiegeStand());
        m_schedules.Add(_SiegeMove());
        BaseSchedule schedule;
        // Runs before SIEGE_CANT_MOVE is added, so that schedule is not interrupted by its own
        // condition; DEAD is skipped.
        foreach (BaseSchedule item in m_schedules)
        {
            if (item.id != ScheduleId.DEAD)
            {
                schedule = item;
                schedule.AddInterrupt(Conditions.SIEGE_CANT_MOVE);
            }
        }
        m_schedules.Add(_SiegeCantMove());
    }
    public override void SelectNewScheduleFromMainInterruptions()
    {
        base.SelectNewScheduleFromMainInterruptions();
        if (!m_newScheduleSet && m_agent.HaveCondition(Conditions.SIEGE_CANT_MOVE))
            SetSchedule(ScheduleId.SIEGE_CANT_MOVE);
    }
    protected BaseSchedule _SiegeStand()
    {
        // Keeps the plain Stand task rather than StandCombatAgent. Being added after the combat
        // Init loop, it lacks the shared combat interrupts.
        var schedule = _Stand();
        schedule.AddInterrupts(Conditions.ENEMY_HAVE_FREE_PLACE_NEAR_BUILDING_IN_AGRO_RADIUS, Conditions.ENEMY_HAVE_MAIN_TARGET, Conditions.HAVE_ENEMIES_IN_AGRO_RADIUS,
            Conditions.HAVE_ENEMY_BUILDING);
        return schedule;
    }
    protected BaseSchedule _SiegeCantMove()
    {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.SIEGE_CANT_MOVE);
        schedule.AddTasks(SiegeCantMove.Instance());
        return schedule;
    }
    protected BaseSchedule _SiegeMove()
    {
        var schedule = _Move();
        schedule.AddInterrupts(Conditions.HAVE_ENEMIES_IN_AGRO_RADIUS, Conditions.HAVE_ENEMY_BUILDING);
        return schedule;
    }
}
public class LadderSiegeBehavior : BaseSiegeBehavior
{
    public override void Init(BaseAgent m_agent)
    {
        base.Init(m_agent);
        m_schedules.Add(_SiegeLadderInactive());
        // After approaching an enemy building a ladder stays near the wall; SIEGE_INACTIVE
        // interrupts both the building and main-target schedules.
        var schedule = GetSchedule(ScheduleId.ENGAGE_ENEMY_BUILDING);
        schedule.AddTask(SiegeStandNearWall.Instance());
        schedule.AddInterrupt(Conditions.SIEGE_INACTIVE);
        schedule = GetSchedule(ScheduleId.ENEMY_MOVE_TO_MAIN_TARGET);
        schedule.AddInterrupt(Conditions.SIEGE_INACTIVE);
    }
    public override void SelectNewSchedule()
    {
        // The flag is cleared, then DEAD and SIEGE_INACTIVE are checked before the combat chain.
        // For example, an inactive ladder picks SIEGE_INACTIVE even with enemies in range.
        m_newScheduleSet = false;
        if (m_agent.HaveCondition(Conditions.DEAD))
        {
            SetSchedule(ScheduleId.DEAD);
            return;
        }
        if (m_agent.HaveCondition(Conditions.SIEGE_INACTIVE))
        {
            SetSchedule(ScheduleId.SIEGE_INACTIVE);
            return;
        }
        if (!m_newScheduleSet)
            base.SelectNewSchedule();
    }
    protected BaseSchedule _SiegeLadderInactive()
    {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.SIEGE_INACTIVE);
        schedule.AddTasks(SiegeLadderInactive.Instance());
        return schedule;
    }
}
public class TowerBallistaBehavior : TowerSiegeBehavior
{
    public override void Init(BaseAgent agent)
    {
        base.Init(agent);
        m_schedules.Add(_BallistaAttack());
    }
    protected BaseSchedule _BallistaAttack()
    {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.TOWER_SIEGE_ATTACK);
        // Tasks are listed in the order pick enemy, rotate toward it, attack, reload.
        schedule.AddTasks(TrebuchetPickEnemy.Instance(), BallistaRotateToEnemy.Instance(), TrebuchetAttack.Instance(), TrebuchetRelaod.Instance());
        return schedule;
    }
}
