/// <summary>
/// Drives an archer recruit worker. Init registers four recruit schedules before base.Init runs,
/// then sets the recruit's attack radius. SelectNewSchedule picks among them by reading agent
/// conditions in priority order: finished training first, then an enemy in attack radius, then
/// starting training. Whenever none applies, or the worker is returning to work, going home or not
/// ready, WorkerAgentBehavior decides. OnExit undoes the recruit state on the agent.
/// </summary>
public class ArcherRecruitBehavior : WorkerAgentBehavior
{
    public override void Init(BaseAgent m_agent)
    {
        m_schedules.Add(_StartTraining());
        m_schedules.Add(_FinishTraining());
        m_schedules.Add(_RangedAttack());
        m_schedules.Add(_WaitRangedAttack());

        // The recruit schedules are already in m_schedules when base.Init runs, and the attack
        // radius is set only after it returns.
        base.Init(m_agent);

        (m_agent as WorkerAgent).ArcherRecruitAttackRadius();
    }

    public override void SelectNewSchedule()
    {
        m_newScheduleSet = false;

        // Recruit logic runs only while neither RETURN_TO_WORK nor GO_HOME holds and readyForWork
        // is true; otherwise the base fallback at the end decides.
        if (!m_agent.HaveCondition(Conditions.RETURN_TO_WORK) && !m_agent.HaveCondition(Conditions.GO_HOME) && readyForWork)
        {
            // A finished recruit goes to RECRUIT_FINISH_TRAINING even if an enemy is in range,
            // because this check comes first.
            if (m_agent.HaveCondition(Conditions.WORKER_TRAINING_COMPLETED))
            {
                SetSchedule(ScheduleId.RECRUIT_FINISH_TRAINING);
            }
            else if (m_agent.HaveCondition(Conditions.ENEMY_IN_ATTACK_RADIUS))
            {
                // With ATTACK_TIME the recruit fires now; without it, it holds in
                // WAIT_RANGED_ATTACK.
                if (m_agent.HaveCondition(Conditions.ATTACK_TIME))
                {
                    SetSchedule(ScheduleId.RANGED_ATTACK);
                }
                else
                {
                    SetSchedule(ScheduleId.WAIT_RANGED_ATTACK);
                }
            }
            else if(!m_agent.HaveCondition(Conditions.WORKER_TRAINING))
            {
                // This is reached only with no finished training and no enemy in range. A recruit
                // already in WORKER_TRAINING gets no schedule here and falls through to the base
                // class.
                SetSchedule(ScheduleId.RECRUIT_START_TRAINING);
            }
        }

        if (!m_newScheduleSet) { base.SelectNewSchedule(); }
    }

    public override void OnExit()
    {
        base.OnExit();
        WorkerAgent workerAgent = ((WorkerAgent)m_agent);

        workerAgent.selectFromWorkingPlace = false;
        ((ISelectable)m_agent).Highlight(false);

        workerAgent.ResetRecruitData();

        workerAgent.ResetTrainingPlace();

        // The training, archer and completion flags are dropped so the next behavior on this agent
        // does not see leftover recruit state.
        workerAgent.RemoveCondition(Conditions.WORKER_TRAINING);
        workerAgent.RemoveCondition(Conditions.ARCHER_RECRUIT);
        workerAgent.RemoveCondition(Conditions.WORKER_TRAINING_COMPLETED);

        workerAgent.ResetEnemyObject();
    }

    protected BaseSchedule _StartTraining()
    {
        BaseSchedule schedule = new BaseSchedule();
        schedule.Init(ScheduleId.RECRUIT_START_TRAINING);
        schedule.AddTasks(ChangeClothes.Instance(), WorkerMoveToTrainigPlace.Instance());
        schedule.AddInterrupts(Conditions.WORKER_INTERRUPT);
        return schedule;
    }

    protected BaseSchedule _FinishTraining()
    {
        BaseSchedule schedule = new BaseSchedule();
        schedule.Init(ScheduleId.RECRUIT_FINISH_TRAINING);
        schedule.AddTasks(WorkerMoveToMilitaryBuilding.Instance(), WorkerBecomeWarrior.Instance());
        schedule.AddInterrupts(Conditions.WORKER_INTERRUPT);
        return schedule;
    }

    protected BaseSchedule _WaitRangedAttack()
    {
        BaseSchedule schedule = new BaseSchedule();
        schedule.Init(ScheduleId.WAIT_RANGED_ATTACK);
        schedule.AddTasks(RecruitWaitRangedAttack.Instance());
        // Finishing training interrupts the wait, so the priority check above can switch to
        // RECRUIT_FINISH_TRAINING; RANGED_ATTACK below adds no interrupt at all.
        schedule.AddInterrupts(Conditions.WORKER_TRAINING_COMPLETED);
        return schedule;
    }
    protected BaseSchedule _RangedAttack()
    {
        BaseSchedule schedule = new BaseSchedule();
        schedule.Init(ScheduleId.RANGED_ATTACK);
        schedule.AddTasks(RecruitRangedAttack.Instance());
        return schedule;
    }
}
