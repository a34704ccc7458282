/*
 * Walks a hunter to the animal it shot and plays a one-second pickup animation there before
 * completing. Once the base move completes, movement updates stop and a timer runs. OnCompleted
 * marks the hunter as carrying meat. Exit, whatever the outcome, releases the animal's hold
 * condition, clears the enemy and drops the need-to-go condition.
 */
using UnityEngine;

public class HunterMoveToShotAnimal : WorkerMove
{
    WorkerAgent m_worker = null;
    bool m_meatTakeStarted = false;
    float m_meatTakeTime = 0;

    public static HunterMoveToShotAnimal Instance()
    {
        return new HunterMoveToShotAnimal();
    }

    public override void Enter(BaseAgent agent)
    {
        base.Enter(agent);

        m_worker = (WorkerAgent)agent;
        m_meatTakeTime = 0;
        m_meatTakeStarted = false;

        // With no enemy, the hunter targets its own position instead.
        if (m_worker.enemy)
            m_worker.MoveToPoint(m_worker.enemy.position);
        else
            m_worker.MoveToPoint(m_worker.position);
    }

    public override TaskStatus Update(BaseAgent agent)
    {
        TaskStatus status = TaskStatus.NOT_COMPLETED;
        if (!m_meatTakeStarted)
            status = base.Update(agent);

        // Once started, the pickup keeps running even though the base move is no longer updated.
        if (m_meatTakeStarted || status == TaskStatus.COMPLETED)
        {
            // Status is reset so the move's COMPLETED does not end the task before the pickup time
            // has passed.
            status = TaskStatus.NOT_COMPLETED;

            if (!m_meatTakeStarted)
            {
                m_meatTakeStarted = true;
                agent.PlayAnimation(AgentAnimationType.MAN_TAKE_WHEAT);
            }

            if (m_meatTakeStarted)
                m_meatTakeTime += Time.deltaTime;

            // Completes on the first frame past one second; for example, with 0.4 s frames that is
            // the third frame (1.2 s).
            if (m_meatTakeTime > 1f)
                status = TaskStatus.COMPLETED;
        }

        return status;
    }

    public override void Exit(BaseAgent agent)
    {
        base.Exit(agent);

        m_worker.SetMoveSpeedMultiplier(1f);

        if (m_worker.enemy)
        {
            m_worker.enemy.RemoveCondition(Conditions.ANIMAL_DONT_DESTROY_AGENT);
            m_worker.ResetEnemyObject();
        }

        m_worker.RemoveCondition(Conditions.HUNTER_NEED_GO_TO_SHOT_ANIMAL);
    }

    public override void OnCompleted(BaseAgent baseAgent)
    {
        m_worker.AddCondition(Conditions.HUNTER_WITH_MEAT);
        m_worker.BecomeHunterWithMeat();
    }
}
