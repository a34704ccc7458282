/// <summary>
/// Holds a stunned agent in place for two seconds. Enter shows the stun circle and locks the
/// agent's combat position, and Update counts down deltaTime until the timer drops below zero. Exit
/// removes the circle, resets stun health, clears STUNNED and releases the lock with a delay.
/// </summary>
public class Stunned : BaseTask
{
    private float m_time;

    public static Stunned Instance()
    {
        return new Stunned();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        m_time = 2.0f;
        Agent agent = (Agent)(baseAgent);
        agent.CreateStunCircle();
        agent.LockInPositionForCombat();
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        m_time -= UnityEngine.Time.deltaTime;

        if (m_time < 0)
        {
            return TaskStatus.COMPLETED;
        }

        return TaskStatus.NOT_COMPLETED;
    }

    public override void Exit(BaseAgent baseAgent)
    {
        Agent agent = (Agent)(baseAgent);
        agent.DestroyStunCircle();
        agent.ResetStunHealth();
        agent.RemoveCondition(Conditions.STUNNED);
        agent.ReleaseCombatLockWithDelay();
    }
}
