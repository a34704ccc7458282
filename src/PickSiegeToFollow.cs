/*
 * Joins the agent to the siege in siegesInRadius that has a linked formation and the fewest linked
 * agents; when counts tie, the first one found is kept. Nothing happens if no siege qualifies, and
 * Update completes on its first call.
 */
using UnityEngine;

public class PickSiegeToFollow : BaseTask
{
    public static PickSiegeToFollow Instance()
    {
        return new PickSiegeToFollow();
    }
    
    public override void Enter(BaseAgent baseAgent)
    {
        var agent = baseAgent as Agent;

        SiegeBase nearestSiege = null;

        //найти осаду, следовать за ней
        foreach (SiegeBase siegeBase in agent.siegesInRadius)
        {
            if (siegeBase.linkedAgentFormation != null)
            {
                if (nearestSiege == null || siegeBase.linkedAgentCount < nearestSiege.linkedAgentCount)
                {
                    nearestSiege = siegeBase;
                }
            }
        }


        if (nearestSiege != null)
        {
            nearestSiege.AddAgentToFormation(agent);
        }
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        return TaskStatus.COMPLETED;
    }
}
