/*
 * Turns a trebuchet about y toward its target at angularSpeed. The task completes once the
 * horizontal error is within one frame's step, and fails if the target is dead or null.
 */
using UnityEngine;

public class TrebuchetRotateToEnemy : BaseTask
{
    private TowerTrebuchet m_trebuchet;

    public static TrebuchetRotateToEnemy Instance()
    {
        return new TrebuchetRotateToEnemy();
    }

    public override void Enter(BaseAgent agent)
    {
        m_trebuchet = agent as TowerTrebuchet;
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        if (m_trebuchet.TargetDeadOrNull())
        {
            return TaskStatus.FAILED;
        }

        // The trebuchet's facing is taken to be -transform.right.
        float deltaAngle = HandyFunctions.AngleBetweenVector3(-m_trebuchet.transform.right, m_trebuchet.target.position - m_trebuchet.transform.position);
        // With angularSpeed 45 and deltaTime 0.02 the step is 0.9 degrees: an error of 10 degrees
        // turns by 0.9 opposite to its sign, while 0.5 degrees completes.
        if (Mathf.Abs(deltaAngle) > m_trebuchet.angularSpeed * Time.deltaTime)
        {
            Vector3 eulerAngle = m_trebuchet.transform.eulerAngles;
            eulerAngle.y += -Mathf.Sign(deltaAngle) * m_trebuchet.angularSpeed * Time.deltaTime;
            m_trebuchet.transform.eulerAngles = eulerAngle;
            m_trebuchet.RotateCogwheel(deltaAngle);
        }
        else
        {
            return TaskStatus.COMPLETED;
        }

        return TaskStatus.NOT_COMPLETED;
    }
}
