/*
 * Loops a farm worker between walking to random field points and gathering at each one, and never
 * completes by itself. It fails once the worker's workplace is no longer this farm. Enter switches
 * the worker to gatherer at half speed, and Exit undoes that.
 */
using UnityEngine;

public class WheatFarming : BaseTask
{
    WorkerAgent m_worker;
    FarmWheat m_farm;

    bool m_needGoToNextPoint;
    float m_timeToNextPoint;
    bool m_updateRunBlend;

    public static WheatFarming Instance()
    {
        return new WheatFarming();
    }

    public override void Enter(BaseAgent agent)
    {
        m_worker = agent as WorkerAgent;
        m_farm = m_worker.workPlace as FarmWheat;

        m_worker.BecomeWheetGatherer();
        m_needGoToNextPoint = true;
        m_worker.SetMoveSpeedMultiplier(0.5f);
        m_updateRunBlend = true;

    }

    public override TaskStatus Update(BaseAgent agent)
    {

        if (m_farm == null || m_farm != m_worker.workPlace)
        {
            return TaskStatus.FAILED;
        }

        if(m_needGoToNextPoint)
        {
            m_needGoToNextPoint = false;
            m_worker.SetTargetPos(m_farm.GetRandomPointInField());
			m_worker.PlayWalkAnim();
            m_updateRunBlend = true;
        }

        if(m_updateRunBlend)
			agent.UpdateRunAnimBlend(false);

		// The timer starts at 0, so the first arrival starts gathering at once. While the worker
		// walks, the timer stays at or below 0.
		if (m_worker.navAI.reachedDestination && m_timeToNextPoint <= 0f)
        {
            m_timeToNextPoint = Random.Range(3f, 7f);
            m_worker.PlayAnimation(AgentAnimationType.MAN_TAKE_WHEAT);

            m_updateRunBlend = false;
        }

        // For example, a 4.2-second gather counts down to 0 and sets the flag, and the next Update
        // picks a new point.
        if (m_timeToNextPoint > 0f)
            {
            m_timeToNextPoint -= Time.deltaTime;
            if (m_timeToNextPoint <= 0f)
            {
                m_needGoToNextPoint = true;
            }
        }


        return TaskStatus.NOT_COMPLETED;
    }


    public override void Exit(BaseAgent agent)
    {
        agent.RemoveCondition(Conditions.WHEAT_FARMER);
        m_worker.SetBaseMoveSpeed();
        m_worker.BecomeWorker();
    }

}
