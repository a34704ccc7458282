/*
 * Runs a fisherman's stay at a fishing house. Enter stops movement and plays the stand animation.
 * Update turns the worker toward its chair direction until the dot product reaches 0.99, then
 * starts the rod animation once. The task never completes on its own and fails only when the work
 * building is dead or null. Interrupt and Exit both remove the fisherman from the house and
 * restore the base move speed.
 */
using UnityEngine;

public class Fishing : BaseTask
{
    private WorkerAgent m_worker = null;
    private FishingHouse m_building;
    private bool m_needUpdateRotation = true;

    public static Fishing Instance()
    {
        return new Fishing();
    }

    public override void Enter(BaseAgent agent)
    {
        m_worker = (agent as WorkerAgent);
        m_worker.navAI.canMove = false;
        m_worker.PlayStandAnim();
        m_needUpdateRotation = true;
        m_building = m_worker.workPlace as FishingHouse;
    }

    public override TaskStatus Update(BaseAgent agent)
    {
        if (m_worker.IsWorkingBuildingDeadOrNull())
        {
            m_worker.ResetWork();
            return TaskStatus.FAILED;
        }

        if (m_needUpdateRotation)
        {
            Vector3 forward = m_building.GetChairDirection(m_worker);
            // A dot product of 0.99 between unit vectors means within about 8 degrees; below that
            // the worker keeps rotating.
            if (Vector3.Dot(agent.forward, forward) < 0.99f)
            {
                m_worker.RotateTowardsAim(forward, 1);
            }
            else
            {
                m_worker.PlayAnimation(AgentAnimationType.MAN_HIT_ROD, 0.0f, 1.0f, 0.25f);
                m_needUpdateRotation = false;
            }
        }

        return TaskStatus.NOT_COMPLETED;
    }

    public override void OnInterrupt(BaseAgent agent)
    {
        base.OnInterrupt(agent);
        m_building.RemoveFishman(m_worker);
        m_worker.SetBaseMoveSpeed(false);
    }

    public override void Exit(BaseAgent agent)
    {
        m_worker.navAI.canMove = true;
        m_building.RemoveFishman(m_worker);
        m_worker.SetBaseMoveSpeed(false);
    }
}
