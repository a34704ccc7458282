/*
 * Fires a siege tower once. Enter calls Attack, and Update then waits each frame until the tower's
 * shot flag is set, at which point it completes.
 */
using UnityEngine;

public class TrebuchetAttack : BaseTask
{
    private TowerSiege m_trebuchet;

    public static TrebuchetAttack Instance()
    {
        return new TrebuchetAttack();
    }

    public override void Enter(BaseAgent agent)
    {
        base.Enter(agent);
        m_trebuchet = agent as TowerSiege;
        m_trebuchet.Attack();
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        if (m_trebuchet.shot)
        {
            return TaskStatus.COMPLETED;
        }
        else
        {
            return TaskStatus.NOT_COMPLETED;
        }
    }
}
