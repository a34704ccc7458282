/// <summary>
/// Runs a hunter. Init adds schedules for finding an animal, idling, waiting to fire, firing and
/// fetching a shot animal, then sets the attack radius after base.Init. SelectNewSchedule reads
/// agent conditions to pick among them and falls back to HUNTING_IDLE when the hunter is ready but
/// nothing else was set; the remaining cases go to WorkerAgentBehavior. OnExit clears the hunting
/// conditions and removes ANIMAL_DONT_DESTROY_AGENT from the current enemy.
/// </summary>
public class HunterAgentBehavior : WorkerAgentBehavior
{
    public override void Init(BaseAgent m_agent)
    {
        m_schedules.Add(_HunterFindAnimal());
        m_schedules.Add(_Idle());
        m_schedules.Add(_WaitRangedAttack());
        m_schedules.Add(_RangedAttack());
        m_schedules.Add(_PickAndBringAnimal());

        base.Init(m_agent);

        (m_agent as WorkerAgent).ArcherRecruitAttackRadius();
    }

    public override void SelectNewSchedule()
    {
        m_newScheduleSet = false;

        if (!m_agent.HaveCondition(Conditions.RETURN_TO_WORK) && !m_agent.HaveCondition(Conditions.GO_HOME) && readyForWork)
        {
            // This check stands apart from the else chain below, so the following checks still run
            // after WORKER_MOVE_TO_BUILDING is set. That id is not added by this class's Init.
            if (m_agent.HaveCondition(Conditions.HUNTER_WITH_MEAT))
            {
                SetSchedule(ScheduleId.WORKER_MOVE_TO_BUILDING);
            }

            // Fetching a shot animal comes before any new attack; READY_TO_HUNT is consulted only
            // when no animal is waiting to be picked up.
            if (m_agent.HaveCondition(Conditions.HUNTER_NEED_GO_TO_SHOT_ANIMAL))
            {
                SetSchedule(ScheduleId.HUNTER_PICK_AND_BRING_ANIMAL);
            }
            else if (m_agent.HaveCondition(Conditions.READY_TO_HUNT))
            {
                if (m_agent.HaveCondition(Conditions.ENEMY_IN_ATTACK_RADIUS))
                {
                    if (m_agent.HaveCondition(Conditions.ATTACK_TIME))
                    {
                        SetSchedule(ScheduleId.RANGED_ATTACK);
                    }
                    else
                    {
                        SetSchedule(ScheduleId.WAIT_RANGED_ATTACK);
                    }
                }
                else if (m_agent.HaveCondition(Conditions.HAVE_ENEMIES_IN_ATTACK_RADIUS))
                {
                    // HAVE_ENEMIES_IN_ATTACK_RADIUS without ENEMY_IN_ATTACK_RADIUS leads to
                    // HUNTER_FIND_ANIMAL. With neither condition, nothing is set and the idle
                    // fallback below applies.
                    SetSchedule(ScheduleId.HUNTER_FIND_ANIMAL);
                }
            }

            // Example: the hunter is ready, READY_TO_HUNT is missing, and there is no animal to
            // fetch or meat to carry. Nothing has been set, so HUNTING_IDLE is chosen.
            if(!m_newScheduleSet)
            {
                SetSchedule(ScheduleId.HUNTING_IDLE);
            }
        }

        if (!m_newScheduleSet) { base.SelectNewSchedule(); }
    }

    public override void OnExit()
    {
        base.OnExit();

        m_agent.RemoveCondition(Conditions.READY_TO_HUNT);
        m_agent.RemoveCondition(Conditions.HUNTER_NEED_GO_TO_SHOT_ANIMAL);
        m_agent.RemoveCondition(Conditions.HUNTER_WITH_MEAT);

        AliveObject enemy = (m_agent as WorkerAgent).enemy;
        // The enemy may be absent, so the condition is removed only when one is set. This lets the
        // animal lose ANIMAL_DONT_DESTROY_AGENT once the hunter leaves this behavior.
        if(enemy)
        {
            enemy.RemoveCondition(Conditions.ANIMAL_DONT_DESTROY_AGENT);
        }
    }

    protected BaseSchedule _HunterFindAnimal()
    {
        BaseSchedule schedule = new BaseSchedule();
        schedule.Init(ScheduleId.HUNTER_FIND_ANIMAL);
        schedule.AddTasks(HunterFindAnimal.Instance());
        schedule.AddInterrupts(Conditions.WORKER_INTERRUPT);
        return schedule;
    }
    protected BaseSchedule _Idle()
    {
        BaseSchedule schedule = new BaseSchedule();
        schedule.Init(ScheduleId.HUNTING_IDLE);
        schedule.AddTasks(HuntingStand.Instance());
        schedule.AddTasks(HuntingMoveToPoint.Instance());
        schedule.AddInterrupts(Conditions.WORKER_INTERRUPT);
        return schedule;
    }

    protected BaseSchedule _WaitRangedAttack()
    {
        BaseSchedule schedule = new BaseSchedule();
        schedule.Init(ScheduleId.WAIT_RANGED_ATTACK);
        schedule.AddTasks(HunterWaitRangedAttack.Instance());
        schedule.AddInterrupts(Conditions.WORKER_INTERRUPT);
        return schedule;
    }
    protected BaseSchedule _RangedAttack()
    {
        BaseSchedule schedule = new BaseSchedule();
        schedule.Init(ScheduleId.RANGED_ATTACK);
        schedule.AddTasks(HunterRangedAttack.Instance());
        // Firing is followed by waiting for the arrow to hit, and unlike the other hunter
        // schedules no interrupt is added.
        schedule.AddTasks(HunterWaitForArrowHit.Instance());
        return schedule;
    }
    protected BaseSchedule _PickAndBringAnimal()
    {
        BaseSchedule schedule = new BaseSchedule();
        schedule.Init(ScheduleId.HUNTER_PICK_AND_BRING_ANIMAL);
        schedule.AddTasks(HunterMoveToShotAnimal.Instance());
        // After reaching the shot animal, the hunter moves to its building.
        schedule.AddTasks(MoveToBuilding.Instance());
        schedule.AddInterrupts(Conditions.WORKER_INTERRUPT);
        return schedule;
    }
}
