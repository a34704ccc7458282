/*
 * Picks a target from a siege tower's enemy list on Enter, and completes on the first Update.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrebuchetPickEnemy : BaseTask
{
    private bool m_fail;
    public static TrebuchetPickEnemy Instance()
    {
        return new TrebuchetPickEnemy();
    }

    public override void Enter(BaseAgent agent)
    {
        TowerSiege trebuchet = (agent as TowerSiege);
        m_fail = false;
        List<Agent> enemies = trebuchet.enemies;
        // The comparer returns 1 when x is nearer, so the list ends up ordered farthest first and
        // enemies[0] is the farthest enemy. The sort reorders the tower's own list in place.
        enemies.Sort((x, y) =>
        {
            if (Vector3.Distance(trebuchet.position, x.position) < Vector3.Distance(trebuchet.position, y.position))
            {
                return 1;
            }

            return -1;
        });

        trebuchet.SetTarget(enemies[0]);
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        return TaskStatus.COMPLETED;
    }
}
