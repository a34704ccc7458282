/*
 * Aims a ballista at its target in two stages. First the whole tower yaws about y at angularSpeed
 * until the horizontal error to the target is no more than one frame's step. Then the base pitches
 * about its local z toward a normalized launch direction from GetForce, which is refreshed every
 * 0.3 seconds. The task completes once the pitch error is within two frames' step, and fails
 * whenever the target is dead or null.
 */
using UnityEngine;

public class BallistaRotateToEnemy : BaseTask
{
    private TowerBallista m_ballista;
    /// <summary>
    /// Interval in seconds between recomputations of the launch direction while pitching.
    /// </summary>
    private float m_updateTrajectoryTime = 0.3f;
    private float m_currUpdateTrajectoryTime;

    private Vector3 m_trajectory = Vector3.zero;

    public static BallistaRotateToEnemy Instance()
    {
        return new BallistaRotateToEnemy();
    }

    public override void Enter(BaseAgent agent)
    {
        m_ballista = agent as TowerBallista;
        // Starting the timer at the full interval forces a recomputation on the first pitching
        // frame, so m_trajectory is not still zero when it is compared.
        m_currUpdateTrajectoryTime = m_updateTrajectoryTime;
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        if (m_ballista.TargetDeadOrNull())
        {
            return TaskStatus.FAILED;
        }

        // The tower's facing is taken to be -transform.right.
        float deltaAngle = HandyFunctions.AngleBetweenVector3(-m_ballista.transform.right, m_ballista.target.position - m_ballista.transform.position);

        // With angularSpeed 90 and deltaTime 0.02 the step is 1.8 degrees: larger errors keep
        // yawing, and smaller ones move on to pitching.
        if (Mathf.Abs(deltaAngle) > m_ballista.angularSpeed * Time.deltaTime)
        {
            Vector3 eulerAngle = m_ballista.transform.eulerAngles;
            // Turning opposite to the sign of deltaAngle reduces the error.
            eulerAngle.y += -Mathf.Sign(deltaAngle) * m_ballista.angularSpeed * Time.deltaTime;
            m_ballista.transform.eulerAngles = eulerAngle;
            m_ballista.RotateCogwheel(deltaAngle);
        }
        else
        {
            m_currUpdateTrajectoryTime += Time.deltaTime;
            if (m_currUpdateTrajectoryTime >= m_updateTrajectoryTime)
            {
                m_currUpdateTrajectoryTime = 0;
                m_trajectory = m_ballista.GetForce(m_ballista.shotPosition);
                m_trajectory.Normalize();
            }

            deltaAngle = HandyFunctions.AngleBetweenVector(-m_ballista.baseGO.transform.right, m_trajectory);
            Debug.DrawLine(m_ballista.baseGO.transform.position, m_ballista.baseGO.transform.position + m_trajectory * 5);

            Debug.Log(deltaAngle);
            Debug.Log("--------------------");
            Debug.Log(HandyFunctions.AngleBetweenVector(m_ballista.baseGO.transform.forward, m_trajectory));
            Debug.Log(HandyFunctions.AngleBetweenVector3(m_ballista.baseGO.transform.forward, m_trajectory));
            Debug.Log(Vector3.Angle(m_ballista.baseGO.transform.forward, m_trajectory));
            Debug.Log(Vector3.SignedAngle(m_ballista.baseGO.transform.forward, m_trajectory, m_ballista.baseGO.transform.right));
            Debug.Log(-m_ballista.baseGO.transform.right);

            float framedeltaAngle = m_ballista.angularSpeed * Time.deltaTime;
            // The threshold is twice the frame step, so with a 1.8-degree step any pitch error up
            // to 3.6 degrees completes the task.
            if (Mathf.Abs(deltaAngle) > framedeltaAngle * 2)
            {
                Vector3 baseEuler = m_ballista.baseGO.transform.localEulerAngles;
                // The turn direction also flips with the sign of -right.x, so the same angular
                // error turns the base opposite ways depending on which way the tower faces along
                // x.
                float dir = -Mathf.Sign(deltaAngle) * Mathf.Sign(-m_ballista.baseGO.transform.right.x);
                baseEuler.z += dir * framedeltaAngle;
                m_ballista.baseGO.transform.localEulerAngles = baseEuler;
                // The small cogwheel is driven opposite to the base's turn direction.
                m_ballista.RotateSmallCogwheel(-dir);
            }
            else
            {
                return TaskStatus.COMPLETED;
            }
        }

        return TaskStatus.NOT_COMPLETED;
    }
}
