/*
 * Waits out a siege tower's reload. Enter zeroes an elapsed timer, and Update adds deltaTime each
 * frame and completes once the timer reaches reloadTime.
 */
using UnityEngine;

public class TrebuchetRelaod : BaseTask
{
    private TowerSiege m_trebuchet;
    private float m_currentReloadTime;

    public static TrebuchetRelaod Instance()
    {
        return new TrebuchetRelaod();
    }

    public override void Enter(BaseAgent agent)
    {
        m_trebuchet = agent as TowerSiege;
        m_currentReloadTime = 0;
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        // With reloadTime 3 at 60 frames per second, the task completes after about 180 frames.
        m_currentReloadTime += Time.deltaTime;
        if (m_currentReloadTime >= m_trebuchet.reloadTime)
        {
            return TaskStatus.COMPLETED;
        }
        return TaskStatus.NOT_COMPLETED;
    }
}
