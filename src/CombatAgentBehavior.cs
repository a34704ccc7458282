/*
 * Builds the schedule set for fighting agents on top of the move/stand set and picks among those
 * schedules whenever a new one is needed. Init replaces the inherited MOVE and STAND schedules
 * with combat versions and adds attack, engage, siege, formation and wall-path schedules. It then
 * wires shared interrupts across the whole list. SelectNewScheduleFromMainInterruptions handles
 * push-back, falling-building and stun after the base dead check. SelectNewSchedule walks a
 * priority chain of agent conditions and falls back to the base choice. AfterScheduleSet drops the
 * agent's siege link whenever the new schedule is not siege-related.
 */
using UnityEngine;
using UnityEngine.Scripting;



public class CombatAgentBehavior: MoveStandBehavior
{
    /// <summary>
    /// Same object as the base m_agent, cast once in Init so AfterScheduleSet can read siege and
    /// call ResetSiege without casting again.
    /// </summary>
    private Agent m_combatAgent;
    public override void Init(BaseAgent m_agent)
    {
        // Base Init runs first, so the plain move, stand and dead schedules exist before MOVE and
        // STAND are removed and replaced below.
        base.Init(m_agent);
        m_combatAgent = (Agent)m_agent;

        // Removing before adding keeps one schedule per id. The new MOVE uses MoveCombatAgent, and
        // the new STAND keeps the base stand interrupts but swaps the task.
        RemoveSchedule(ScheduleId.MOVE);
        m_schedules.Add(_MoveCombatAgent());
        RemoveSchedule(ScheduleId.STAND);
        m_schedules.Add(_StandCombatAgent());
        m_schedules.Add(_PickClosestEnemyForRangedCombat());
        m_schedules.Add(_EngageMeleeCombat());
        m_schedules.Add(_EngageRangedCombat());
        m_schedules.Add(_WaitMeleeAttack());
        m_schedules.Add(_WaitRangedAttack());
        m_schedules.Add(_MeleeAttack());
        m_schedules.Add(_RangedAttack());
        m_schedules.Add(_InFallingBuilding());
        m_schedules.Add(_CombatStand());
        m_schedules.Add(_ReturnOnPosition());
        m_schedules.Add(_InPhysicsSimulation());
        m_schedules.Add(_Stunned());
        m_schedules.Add(_MoveInFormation());
        m_schedules.Add(_GoToSiege());
        m_schedules.Add(_StandNearSiege());
        m_schedules.Add(_MoveNearSiege());
        m_schedules.Add(_EnemyMoveToMainTarget());
        m_schedules.Add(_EngageEnemyBuilding());
        m_schedules.Add(_StartMoveInSiegeFormation());
        m_schedules.Add(_ResumeOnWallPath());
        // Only player-faction agents get a schedule under APPROACH_ENEMY_BUILDING; other factions
        // have none with that id.
        if (m_agent.faction == Factions.PLAYER)
            m_schedules.Add(_PlayerApproachEnemyBuilding());
        // Runs after every schedule above has been added, so each of them gets the shared
        // interrupts. Schedules that subclasses add after base.Init returns are not covered by
        // this loop.
        for (int i = 0; i < m_schedules.Count; i++)
        {
            BaseSchedule schedule = m_schedules[i];
            // DEAD and IN_PHYSICS_SIMULATION get none of these three interrupts. The stun and
            // falling-building schedules skip only their own condition, so the state they handle
            // does not interrupt them.
            if (schedule.id != ScheduleId.DEAD && schedule.id != ScheduleId.IN_PHYSICS_SIMULATION)
            {
                schedule.AddInterrupt(Conditions.PUSHED_BACK);
                if (schedule.id != ScheduleId.STUNNED)
                    schedule.AddInterrupt(Conditions.STUNNED);
                if (schedule.id != ScheduleId.IN_FALLING_BUILDING)
                    schedule.AddInterrupt(Conditions.IN_FALLING_BUILDING);
            }
            // NEED_MOVE_TO_INPUT_POSITION can break into ordinary states. It is kept out of dead,
            // physics, stun and falling states, both attack schedules, the wall-path resume, and
            // the move, formation and placed-building move schedules.
            if (schedule.id != ScheduleId.DEAD && schedule.id != ScheduleId.IN_PHYSICS_SIMULATION && schedule.id != ScheduleId.STUNNED && schedule.id != ScheduleId.IN_FALLING_BUILDING && 
                schedule.id != ScheduleId.MELEE_ATTACK && schedule.id != ScheduleId.RANGED_ATTACK && schedule.id != ScheduleId.RESUME_ON_WALL_PATH && 
                schedule.id != ScheduleId.MOVE && schedule.id != ScheduleId.MOVE_IN_FORMATION && schedule.id != ScheduleId.NEED_MOVE_FROM_PLACED_BUILDING)
            {
                schedule.AddInterrupt(Conditions.NEED_MOVE_TO_INPUT_POSITION);
            }
            // Only STAND, MOVE, APPROACH_ENEMY_BUILDING and COMBAT_STAND react to NEAR_SIEGE,
            // which feeds the STAND_NEAR_SIEGE and MOVE_NEAR_SIEGE branch of SelectNewSchedule.
            if (schedule.id == ScheduleId.STAND || schedule.id == ScheduleId.MOVE || schedule.id == ScheduleId.APPROACH_ENEMY_BUILDING || schedule.id == ScheduleId.COMBAT_STAND)
                schedule.AddInterrupt(Conditions.NEAR_SIEGE);
        }
    }
    public override void SelectNewScheduleFromMainInterruptions()
    {
        // The base dead check runs first; the checks below act only if it did not set a schedule.
        base.SelectNewScheduleFromMainInterruptions();
        if (!m_newScheduleSet)
        {
            // The order sets priority when several conditions hold at once: push-back beats
            // falling building, which beats stun. For example, an agent that is both PUSHED_BACK
            // and STUNNED goes to IN_PHYSICS_SIMULATION.
            if (m_agent.HaveCondition(Conditions.PUSHED_BACK))
            {
                SetSchedule(ScheduleId.IN_PHYSICS_SIMULATION);
                return;
            }
            if (m_agent.HaveCondition(Conditions.IN_FALLING_BUILDING))
            {
                SetSchedule(ScheduleId.IN_FALLING_BUILDING);
                return;
            }
            if (m_agent.HaveCondition(Conditions.STUNNED))
            {
                SetSchedule(ScheduleId.STUNNED);
                return;
            }
        }
    }
    public override void SelectNewSchedule()
    {
        // Cast here because combatType, canEngageEnemy and the other combat flags are read from
        // Agent rather than BaseAgent.
        var source = (Agent)m_agent;
        // A combat-standing agent that has drifted out of its stand position is sent back first,
        // ahead of formation and every later branch.
        if (!m_newScheduleSet && m_currentSchedule != null && m_currentSchedule.id == ScheduleId.COMBAT_STAND && m_agent.HaveCondition(Conditions.OUT_OF_STAND_POSITION))
            SetSchedule(ScheduleId.RETURN_ON_POSITION);
        if (!m_newScheduleSet)
        {
            if (m_agent.HaveCondition(Conditions.CAN_AND_NEED_MOVE_IN_FORMATION))
                SetSchedule(ScheduleId.MOVE_IN_FORMATION);

            // The whole priority chain is skipped while NEED_MOVE_TO_INPUT_POSITION holds, which
            // leaves the choice to the base move/stand logic at the end.
            if (!m_newScheduleSet && !m_agent.HaveCondition(Conditions.NEED_MOVE_TO_INPUT_POSITION))
            {
                // Branches run from most to least urgent and stop at the first match. The order
                // is: leave a building, siege spots, enemy in attack radius, player-picked
                // building, ranged target pick, engage an enemy, enemy building, siege formation,
                // main target, combat stand, and finally the wall path.
                if (m_agent.HaveCondition(Conditions.STAND_IN_BUILDING))
                    SetSchedule(ScheduleId.MOVE_FROM_BUILDING);
                else if (m_agent.HaveCondition(Conditions.NEAR_SIEGE))
                {
                    // Inside the NEAR_SIEGE branch, if neither STAND_NEAR_SIEGE nor
                    // MOVE_NEAR_SIEGE holds, nothing is set here and the base choice runs.
                    if (m_agent.HaveCondition(Conditions.STAND_NEAR_SIEGE))
                        SetSchedule(ScheduleId.STAND_NEAR_SIEGE);
                    else if (m_agent.HaveCondition(Conditions.MOVE_NEAR_SIEGE))
                        SetSchedule(ScheduleId.MOVE_NEAR_SIEGE);
                }
                else if (m_agent.HaveCondition(Conditions.ENEMY_HAVE_FREE_PLACE_NEAR_SIEGE))
                    SetSchedule(ScheduleId.GO_TO_SIEGE);
                else if (m_agent.HaveConditions(Conditions.ENEMY_IN_ATTACK_RADIUS, Conditions.CAN_ATTACK))
                {
                    // ATTACK_TIME decides between striking now and waiting, and combat type then
                    // picks the variant. For example, a melee agent with an enemy in range but
                    // without ATTACK_TIME gets WAIT_MELEE_ATTACK.
                    if (m_agent.HaveCondition(Conditions.ATTACK_TIME))
                        StartAttack(source);
                    else
                        WaitAttack(source);
                }
                else if (m_agent.HaveConditions(Conditions.ATTACK_BUILDING_FROM_USER_PICK, Conditions.CAN_ATTACK))
                    SetSchedule(ScheduleId.APPROACH_ENEMY_BUILDING);
                else if (m_agent.HaveConditions(Conditions.HAVE_ENEMIES_IN_ATTACK_RADIUS, Conditions.CAN_ATTACK) && source.combatType == CombatType.RANGED)
                    SetSchedule(ScheduleId.PICK_CLOSEST_ENEMY_FOR_RANGED_COMBAT);
                else if ((source.canEngageEnemy) && m_agent.HaveCondition(Conditions.CAN_ATTACK))
                    EngageEnemy(source);
                else if (m_agent.HaveConditions(Conditions.ENEMY_HAVE_FREE_PLACE_NEAR_BUILDING_IN_AGRO_RADIUS, Conditions.CAN_ATTACK))
                    SetSchedule(ScheduleId.ENGAGE_ENEMY_BUILDING);
                else if (source.canMoveToSiegeFormation)
                    SetSchedule(ScheduleId.START_MOVE_IN_SIEGE_FORMATION);
                else if (m_agent.HaveCondition(Conditions.ENEMY_CAN_MOVE_TO_MAIN_TARGET))
                    SetSchedule(ScheduleId.ENEMY_MOVE_TO_MAIN_TARGET);
                else if ((m_agent.HaveCondition(Conditions.HAVE_ENEMIES_IN_AGRO_RADIUS) && !source.canAttackEnemiesInAgroRadius) || m_agent.HaveCondition(Conditions.COMBAT_ALLARMED))
                    SetSchedule(ScheduleId.COMBAT_STAND);
                else if (m_agent.HaveCondition(Conditions.HAVE_FINAL_TARGET_ON_WALL_POSITION) && !m_agent.HaveCondition(Conditions.HAVE_ON_WALL_PATH) && !m_agent.HaveCondition(Conditions.FINAL_TARGET_ON_WALL_POSITION_REACHED))
                    SetSchedule(ScheduleId.RESUME_ON_WALL_PATH);
            }
        }
        // Fallback when no combat branch matched: MoveStandBehavior's move/stand selection.
        if (!m_newScheduleSet)
            base.SelectNewSchedule();
    }
    public override void AfterScheduleSet()
    {
        // Any schedule outside the five siege-related ids clears the siege link. For example,
        // switching to STUNNED or MELEE_ATTACK while linked calls ResetSiege.
        if (m_combatAgent.siege && (currentSchedule.id != ScheduleId.START_MOVE_IN_SIEGE_FORMATION && currentSchedule.id != ScheduleId.MOVE_IN_FORMATION &&
            currentSchedule.id != ScheduleId.GO_TO_SIEGE && currentSchedule.id != ScheduleId.MOVE_NEAR_SIEGE && currentSchedule.id != ScheduleId.STAND_NEAR_SIEGE))
            m_combatAgent.ResetSiege();
    }
    protected void StartAttack(Agent agent)
    {
        // StartAttack, WaitAttack and EngageEnemy only map combatType to a schedule id; any type
        // other than MELEE gets the ranged variant.
        if (agent.combatType == CombatType.MELEE)
            SetSchedule(ScheduleId.MELEE_ATTACK);
        else
            SetSchedule(ScheduleId.RANGED_ATTACK);
    }
    protected void WaitAttack(Agent agent)
    {
        if (agent.combatType == CombatType.MELEE)
            SetSchedule(ScheduleId.WAIT_MELEE_ATTACK);
        else
            SetSchedule(ScheduleId.WAIT_RANGED_ATTACK);
    }
    private void EngageEnemy(Agent agent)
    {
        if (agent.combatType == CombatType.MELEE)
            SetSchedule(ScheduleId.ENGAGE_MELEE_COMBAT);
        else
            SetSchedule(ScheduleId.ENGAGE_RANGED_COMBAT);
    }
    protected BaseSchedule _PickClosestEnemyForRangedCombat()
    {
        // The schedule factories below share one pattern: create a schedule, Init it with an id,
        // add tasks in listing order, and add that schedule's own interrupts. The shared
        // interrupts come later from the loop in Init.
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.PICK_CLOSEST_ENEMY_FOR_RANGED_COMBAT);
        schedule.AddTasks(PickClosestEnemyForRangedCombat.Instance());
        return schedule;
    }

    protected BaseSchedule _EngageEnemyBuilding()
    {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.ENGAGE_ENEMY_BUILDING);
        // Picks an enemy building, then approaches it; any enemy agent in attack, agro or
        // user-pick radius breaks off the approach.
        schedule.AddTasks(PickEnemyBuilding.Instance(), ApproachEnemyBuilding.Instance());
        schedule.AddInterrupts(Conditions.HAVE_ENEMIES_IN_ATTACK_RADIUS, Conditions.HAVE_ENEMIES_IN_AGRO_RADIUS,
            Conditions.HAVE_ENEMIES_IN_RADIUS_FROM_USER_PICK_ENEMY);
        return schedule;
    }
    protected BaseSchedule _EngageMeleeCombat()
    {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.ENGAGE_MELEE_COMBAT);
        // Target choice comes before the approach. Formation need interrupts this schedule, as it
        // does ranged engage, combat stand and both wait schedules.
        schedule.AddTasks(PickClosestEnemyForMeleeCombat.Instance(), ApproachEnemyAgent.Instance());
        schedule.AddInterrupts(Conditions.CAN_AND_NEED_MOVE_IN_FORMATION);
        return schedule;
    }
    protected BaseSchedule _EngageRangedCombat()
    {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.ENGAGE_RANGED_COMBAT);
        schedule.AddTasks(PickClosestEnemyForRangedCombat.Instance(), ApproachEnemyAgent.Instance());
        schedule.AddInterrupts(Conditions.CAN_AND_NEED_MOVE_IN_FORMATION);
        return schedule;
    }
    protected BaseSchedule _CombatStand()
    {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.COMBAT_STAND);
        schedule.AddTasks(CombatStand.Instance());
        schedule.AddInterrupts(Conditions.CAN_AND_NEED_MOVE_IN_FORMATION);
        return schedule;
    }
    protected BaseSchedule _WaitMeleeAttack()
    {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.WAIT_MELEE_ATTACK);
        schedule.AddTasks(WaitMeleeAttack.Instance());
        schedule.AddInterrupts(Conditions.CAN_AND_NEED_MOVE_IN_FORMATION);
        return schedule;
    }
    protected BaseSchedule _MeleeAttack()
    {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.MELEE_ATTACK);
        // Neither attack schedule adds interrupts of its own, and Init excludes both from
        // NEED_MOVE_TO_INPUT_POSITION, so only push-back, stun and falling-building break them.
        schedule.AddTasks(MeleeAttack.Instance());
        return schedule;
    }
    protected BaseSchedule _WaitRangedAttack()
    {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.WAIT_RANGED_ATTACK);
        schedule.AddTasks(WaitRangedAttack.Instance());
        schedule.AddInterrupts(Conditions.CAN_AND_NEED_MOVE_IN_FORMATION);
        return schedule;
    }
    protected BaseSchedule _RangedAttack()
    {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.RANGED_ATTACK);
        schedule.AddTasks(RangedAttack.Instance());
        return schedule;
    }

    protected BaseSchedule _ReturnOnPosition()
    {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.RETURN_ON_POSITION);
        // ReturnOnPosition comes before a generic Move. Enemies in agro or user-pick radius, or a
        // new move target, abort the return.
        schedule.AddTasks(ReturnOnPosition.Instance(), Move.Instance());
        schedule.AddInterrupts(Conditions.HAVE_ENEMIES_IN_AGRO_RADIUS, 
            Conditions.HAVE_ENEMIES_IN_RADIUS_FROM_USER_PICK_ENEMY, Conditions.NEED_MOVE_TO_TARGET);
        return schedule;
    }
    protected BaseSchedule _InPhysicsSimulation()
    {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.IN_PHYSICS_SIMULATION);
        // Init excludes this schedule from every shared interrupt, and it adds none of its own, so
        // no interrupt wired in this class applies to it.
        schedule.AddTasks(InPhysicsSimulation.Instance());
        return schedule;
    }
    protected BaseSchedule _Stunned()
    {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.STUNNED);
        schedule.AddTasks(Stunned.Instance());
        return schedule;
    }
    protected BaseSchedule _PlayerApproachEnemyBuilding()
    {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.APPROACH_ENEMY_BUILDING);
        // PlayerSetEnemyBuilding sets the target before the approach; a changed target building or
        // enemies near the user-picked enemy interrupt it.
        schedule.AddTasks(PlayerSetEnemyBuilding.Instance(), ApproachEnemyBuilding.Instance());
        schedule.AddInterrupts(Conditions.ENEMY_BUILDING_CHANGED, Conditions.HAVE_ENEMIES_IN_RADIUS_FROM_USER_PICK_ENEMY);
        return schedule;
    }
    protected BaseSchedule _MoveInFormation()
    {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.MOVE_IN_FORMATION);
        schedule.AddTasks(StartMoveInFormation.Instance(), MoveInFormation.Instance());
        // These two interrupts match the GO_TO_SIEGE and ENGAGE_ENEMY_BUILDING branches of
        // SelectNewSchedule.
        schedule.AddInterrupts(Conditions.ENEMY_HAVE_FREE_PLACE_NEAR_SIEGE, Conditions.ENEMY_HAVE_FREE_PLACE_NEAR_BUILDING_IN_AGRO_RADIUS);
        return schedule;
    }
    protected BaseSchedule _StandCombatAgent()
    {
        // Built from the base stand schedule so its NEED_MOVE_TO_TARGET and placed-building
        // interrupts are kept; only the Stand task is swapped for StandCombatAgent.
        var schedule = _Stand();
        schedule.RemoveTaskType(Stand.Instance());
        schedule.AddTasks(StandCombatAgent.Instance());
        schedule.AddInterrupts(Conditions.HAVE_ENEMIES_IN_AGRO_RADIUS,
            Conditions.HAVE_ENEMIES_IN_RADIUS_FROM_USER_PICK_ENEMY, Conditions.HAVE_ENEMY_BUILDING,
            Conditions.HAVE_ENEMY_AGENT, Conditions.STAND_IN_BUILDING, Conditions.ENEMY_HAVE_FREE_PLACE_IN_SIEGE_FORMATION,
            Conditions.ENEMY_HAVE_MAIN_TARGET, Conditions.CAN_AND_NEED_MOVE_IN_FORMATION, Conditions.ENEMY_HAVE_FREE_PLACE_NEAR_BUILDING_IN_AGRO_RADIUS);
        return schedule;
    }
    protected BaseSchedule _StartMoveInSiegeFormation()
    {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.START_MOVE_IN_SIEGE_FORMATION);
        schedule.AddTasks(PickSiegeToFollow.Instance());
        // PickSiegeToFollow is the only task; ENEMY_IN_MAIN_TARGET_CELL interrupts it.
        schedule.AddInterrupts(Conditions.ENEMY_IN_MAIN_TARGET_CELL);
        return schedule;
    }
    protected BaseSchedule _GoToSiege()
    {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.GO_TO_SIEGE);
        schedule.AddTasks(GoToSiege.Instance());
        return schedule;
    }
    protected BaseSchedule _StandNearSiege()
    {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.STAND_NEAR_SIEGE);
        schedule.AddTasks(StandNearSiege.Instance());
        // STAND_NEAR_SIEGE and MOVE_NEAR_SIEGE interrupt each other, so the agent switches between
        // them as those two conditions flip.
        schedule.AddInterrupts(Conditions.MOVE_NEAR_SIEGE);
        return schedule;
    }
    protected BaseSchedule _MoveNearSiege()
    {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.MOVE_NEAR_SIEGE);
        schedule.AddTasks(MoveNearSiege.Instance());
        schedule.AddInterrupts(Conditions.STAND_NEAR_SIEGE);
        return schedule;
    }
    protected BaseSchedule _EnemyMoveToMainTarget()
    {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.ENEMY_MOVE_TO_MAIN_TARGET);
        // TryPickMainTarget runs before AgentMoveToMainTarget. Nearby enemies, free building or
        // siege-formation places, or a siege link interrupt the march.
        schedule.AddTasks(TryPickMainTarget.Instance(), AgentMoveToMainTarget.Instance());
        schedule.AddInterrupts(Conditions.ENEMY_HAVE_FREE_PLACE_NEAR_BUILDING_IN_AGRO_RADIUS, Conditions.HAVE_ENEMIES_IN_ATTACK_RADIUS,
            Conditions.HAVE_ENEMIES_IN_AGRO_RADIUS, Conditions.HAVE_ENEMIES_IN_RADIUS_FROM_USER_PICK_ENEMY,
            Conditions.ENEMY_HAVE_FREE_PLACE_IN_SIEGE_FORMATION, Conditions.AGENT_LINKED_TO_SIEGE);
        return schedule;
    }
    protected BaseSchedule _InFallingBuilding()
    {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.IN_FALLING_BUILDING);
        schedule.AddTasks(WaitFallInBuilding.Instance());
        return schedule;
    }
    
    protected BaseSchedule _MoveCombatAgent()
    {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.MOVE);
        // Differs from the base MOVE: it uses MoveCombatAgent instead of Move, and
        // CAN_AND_NEED_MOVE_IN_FORMATION instead of CAN_ATTACK_WHILE_MOVING.
        schedule.AddTasks(MoveCombatAgent.Instance());
        schedule.AddInterrupts(Conditions.CAN_AND_NEED_MOVE_IN_FORMATION);
        return schedule;
    }
    protected BaseSchedule _ResumeOnWallPath()
    {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.RESUME_ON_WALL_PATH);
        // SelectNewSchedule picks this only when a wall target position exists, is not yet
        // reached, and no wall path is held.
        schedule.AddTasks(ResumeOnWallPath.Instance());
        return schedule;
    }
}
