/*
 * Turns an agent toward a look direction step by step, then snaps it exactly and flags that it
 * faces the target. Enter turns aiming off, so rotation happens only after a subclass sets
 * m_useLookAim and m_lookAim. Update never completes on its own.
 */
using UnityEngine;

public class LookAtTarget: BaseTask
{
    //param
    protected bool m_useLookAim;
    protected Vector3 m_lookAim;

    //calc
    protected bool m_lookAtTarget;
    /// <summary>
    /// When false, the agent stays near the aim without snapping, and m_lookAtTarget is never
    /// raised.
    /// </summary>
    protected bool m_stopLookAim = true;

    public static LookAtTarget Instance()
    {
        return new LookAtTarget();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        m_lookAtTarget = false;
        m_useLookAim = false;
        m_lookAim = baseAgent.forward;
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        //rotating
        if (m_useLookAim)
        {
            // Compares facing on the horizontal plane only. A dot product of 0.97 is about 14
            // degrees, so any larger gap rotates gradually.
            if (Vector2.Dot(HandyFunctions.XYZtoXY(baseAgent.forward).normalized, HandyFunctions.XYZtoXY(m_lookAim).normalized) < 0.97f)
            {
                baseAgent.RotateTowardsAim(m_lookAim, 0.5f);
            }
            else 
            {
                if (m_stopLookAim)
                {
                    // Drops the vertical component so the final facing stays level.
                    baseAgent.RotateToAim(new Vector3(m_lookAim.x, 0, m_lookAim.z));
                    m_useLookAim = false;
                    m_lookAtTarget = true;
                }
                
            }
        }

        return TaskStatus.NOT_COMPLETED;
    }
}
