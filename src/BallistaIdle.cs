/*
 * Returns a ballista's base to level pitch. Enter caches the agent as a TowerBallista and picks a
 * turning direction from the base's current signed pitch. Each Update then steps the base's x
 * Euler angle by angularSpeed per second until it is within one degree of zero, snaps it to
 * exactly zero and completes.
 */
using UnityEngine;

public class BallistaIdle : BaseTask
{
    private float m_direction = 1;
    private GameObject m_ballistaBase;
    private TowerBallista m_ballista;

    public static BallistaIdle Instance()
    {
        return new BallistaIdle();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        base.Enter(baseAgent);
        m_ballista = baseAgent as TowerBallista;
        m_ballistaBase = m_ballista.baseGO;
        // DeltaAngle maps a raw 350 to -10, so the sign is -1 and the direction becomes +1,
        // turning back toward zero.
        m_direction = -Mathf.Sign(Mathf.DeltaAngle(0, m_ballistaBase.transform.eulerAngles.x));
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        if (Mathf.DeltaAngle(0, m_ballistaBase.transform.eulerAngles.x) < -1 || Mathf.DeltaAngle(0, m_ballistaBase.transform.eulerAngles.x) > 1)
        {
            Vector3 eulerAngles = m_ballistaBase.transform.eulerAngles;
            eulerAngles.x += m_direction * m_ballista.angularSpeed * Time.deltaTime;
            m_ballistaBase.transform.eulerAngles = eulerAngles;
            return TaskStatus.NOT_COMPLETED;
        }
        else
        {
            Vector3 eulerAngles = m_ballistaBase.transform.eulerAngles;
            // Only x is zeroed; the y and z angles read above are written back unchanged.
            eulerAngles.x = 0;
            m_ballistaBase.transform.eulerAngles = eulerAngles;
            return TaskStatus.COMPLETED;
        }
    }
}
