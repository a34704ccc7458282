/*
 * Narrows PickEnemyBuilding's candidates to the agent's mainTarget alone.
 */
using System.Collections.Generic;

public class TryPickMainTarget : PickEnemyBuilding
{
    public static TryPickMainTarget Instance()
    {
        return new TryPickMainTarget();
    }

    protected override List<BaseBuilding> buildingToPickFrom
    {
        get
        {
            // A new one-element list is built on each access.
            List<BaseBuilding> baseBuildings = new List<BaseBuilding>();
            baseBuildings.Add(m_agent.mainTarget);
            return baseBuildings;
        }
    }
}
