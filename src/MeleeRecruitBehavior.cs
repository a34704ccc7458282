/// <summary>
/// Drives a melee recruit worker. Init registers four recruit schedules before base.Init runs, then
/// sets the melee attack radius. SelectNewSchedule picks among them in priority order: finished
/// training first, then an enemy in attack radius, then starting training. Any case left over,
/// including returning to work, going home or not being ready, goes to WorkerAgentBehavior. OnExit
/// undoes the recruit state on the agent.
/// </summary>
public class MeleeRecruitBehavior : WorkerAgentBehavior
{
    public override void Init(BaseAgent m_agent)
    {
        m_schedules.Add(_StartTraining());
        m_schedules.Add(_FinishTraining());
        m_schedules.Add(_MeleeAttack());
        m_schedules.Add(_WaitMeleeAttack());

        // The attack radius is set only after base.Init returns.
        base.Init(m_agent);

        (m_agent as WorkerAgent).MeleeRecruitAttackRadius();
    }

    public override void SelectNewSchedule()
    {
        m_newScheduleSet = false;

        // Recruit logic runs only while neither RETURN_TO_WORK nor GO_HOME holds and readyForWork
        // is true.
        if (!m_agent.HaveCondition(Conditions.RETURN_TO_WORK) && !m_agent.HaveCondition(Conditions.GO_HOME) && readyForWork)
        {
            if (m_agent.HaveCondition(Conditions.WORKER_TRAINING_COMPLETED))
            {
                SetSchedule(ScheduleId.RECRUIT_FINISH_TRAINING);
            }
            else if (m_agent.HaveCondition(Conditions.ENEMY_IN_ATTACK_RADIUS))
            {
                // With ATTACK_TIME the recruit strikes now; without it, it holds in
                // WAIT_MELEE_ATTACK.
                if (m_agent.HaveCondition(Conditions.ATTACK_TIME))
                {
                    SetSchedule(ScheduleId.MELEE_ATTACK);
                }
                else
                {
                    SetSchedule(ScheduleId.WAIT_MELEE_ATTACK);
                }
            }
            else if(!m_agent.HaveCondition(Conditions.WORKER_TRAINING))
            {
                // A recruit already in WORKER_TRAINING with no enemy near gets no schedule here
                // and falls through to the base class.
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

        // The training, melee and completion flags are dropped so the next behavior on this agent
        // does not see leftover recruit state.
        workerAgent.RemoveCondition(Conditions.WORKER_TRAINING);
        workerAgent.RemoveCondition(Conditions.MELEE_RECRUIT);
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

    protected BaseSchedule _WaitMeleeAttack()
    {
        BaseSchedule schedule = new BaseSchedule();
        schedule.Init(ScheduleId.WAIT_MELEE_ATTACK);
        schedule.AddTasks(RecruitWaitMeleeAttack.Instance());
        // Finishing training interrupts the wait, so RECRUIT_FINISH_TRAINING can take over;
        // MELEE_ATTACK below has no interrupt.
        schedule.AddInterrupts(Conditions.WORKER_TRAINING_COMPLETED);
        return schedule;
    }
    protected BaseSchedule _MeleeAttack()
    {
        BaseSchedule schedule = new BaseSchedule();
        schedule.Init(ScheduleId.MELEE_ATTACK);
        schedule.AddTasks(RecruitMeleeAttack.Instance());
        return schedule;
    }
}
