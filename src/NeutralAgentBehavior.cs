/*
 * Turns the combat behaviour into one for neutral wandering agents. The stand schedule becomes
 * NeutralStand, melee engagement uses NeutralApproachEnemy, and roaming and spawner-return
 * schedules are added. Selection prefers these roaming states while no enemy is around, then falls
 * through to the combat chain.
 */
using UnityEngine;
using UnityEngine.Scripting;



public class NeutralAgentBehavior : CombatAgentBehavior
{
    public override void Init(BaseAgent m_agent)
    {
        base.Init(m_agent);
        // STAND and ENGAGE_MELEE_COMBAT are removed here and re-added under the same ids by
        // _NeutralStand and _NeutralApproachEnemy. All four schedules added here come after the
        // combat Init loop, so they lack its push-back, stun and input-position interrupts.
        RemoveSchedule(ScheduleId.STAND);
        RemoveSchedule(ScheduleId.ENGAGE_MELEE_COMBAT);
        m_schedules.Add(_GoToRandomPoint());
        m_schedules.Add(_NeutralStand());
        m_schedules.Add(_ReturnToSpawner());
        m_schedules.Add(_NeutralApproachEnemy());
        // Looked up after re-adding, so NEUTRAL_ENEMY_OUT_OF_CELL lands on the neutral melee
        // schedule.
        var schedule = GetSchedule(ScheduleId.ENGAGE_MELEE_COMBAT);
        schedule.AddInterrupt(Conditions.NEUTRAL_ENEMY_OUT_OF_CELL);
        schedule = GetSchedule(ScheduleId.WAIT_MELEE_ATTACK);
        schedule.AddInterrupt(Conditions.NEUTRAL_ENEMY_OUT_OF_CELL);
    }
    public override void SelectNewSchedule()
    {
        // Roaming states are chosen only when there are no enemies in agro radius and no enemy
        // agent. Spawner return beats the random point, which beats standing, and STAND here
        // resolves to the NeutralStand schedule.
        if (!m_agent.HaveCondition(Conditions.HAVE_ENEMIES_IN_AGRO_RADIUS) && !m_agent.HaveCondition(Conditions.HAVE_ENEMY_AGENT))
        {
            if (m_agent.HaveCondition(Conditions.NEUTRAL_RETURN_TO_SPAWNER))
                SetSchedule(ScheduleId.NEUTRAL_RETURN_TO_SPAWNER);
            else if (m_agent.HaveCondition(Conditions.NEUTRAL_GO_TO_RANDOM_POINT))
                SetSchedule(ScheduleId.NEUTRAL_GO_TO_RANDOM_POINT);
            else if (m_agent.HaveCondition(Conditions.NEUTRAL_STAND))
                SetSchedule(ScheduleId.STAND);
        }
        if (!m_newScheduleSet)
            base.SelectNewSchedule();
    }
    protected BaseSchedule _GoToRandomPoint()
    {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.NEUTRAL_GO_TO_RANDOM_POINT);
        schedule.AddTasks(GoToRandomPointInCell.Instance());
        schedule.AddInterrupts(Conditions.HAVE_ENEMIES_IN_AGRO_RADIUS, Conditions.NEUTRAL_RETURN_TO_SPAWNER);
        return schedule;
    }
    protected BaseSchedule _ReturnToSpawner()
    {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.NEUTRAL_RETURN_TO_SPAWNER);
        schedule.AddTasks(NeutralReturnToSpawner.Instance(), NeutralStayInSpawner.Instance());
        return schedule;
    }
    protected BaseSchedule _NeutralStand()
    {
        var schedule = _Stand();
        schedule.RemoveTaskType(Stand.Instance());
        schedule.AddTasks(NeutralStand.Instance());
        schedule.AddInterrupts(Conditions.NEUTRAL_GO_TO_RANDOM_POINT, Conditions.HAVE_ENEMIES_IN_AGRO_RADIUS, Conditions.NEUTRAL_RETURN_TO_SPAWNER);
        return schedule;
    }
    protected BaseSchedule _NeutralApproachEnemy()
    {
        // Keeps the melee target pick and formation interrupt, swapping only the approach task.
        var schedule = _EngageMeleeCombat();
        schedule.RemoveTaskType(ApproachEnemyAgent.Instance());
        schedule.AddTasks(NeutralApproachEnemy.Instance());
        return schedule;
    }
}
