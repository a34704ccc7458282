/*
 * Puts an animal to sleep: after a one-second go-to-sleep animation it switches to the sleep loop,
 * and the task ends as soon as GO_HOME is no longer set.
 */
using UnityEngine;

public class AnimalSleep : Stand
{
    float goToSleepMaxTime = 1;
    bool sleeping;

    public new static AnimalSleep Instance()
    {
        return new AnimalSleep();
    }
    override public void Enter(BaseAgent baseAgent)
    {
        base.Enter(baseAgent);
        baseAgent.PlayAnimation(AgentAnimationType.GO_TO_SLEEP, 0f, 1f, 0.25f);
    }
    override public TaskStatus Update(BaseAgent baseAgent)
    {
        // The switch happens once, since sleeping stays true for this instance.
        if (!sleeping)
        {
            goToSleepMaxTime -= Time.deltaTime;
            if (goToSleepMaxTime < 0)
            {
                sleeping = true;
                baseAgent.PlayAnimation(AgentAnimationType.SLEEP, 0f, 1f, 0.25f);
            }
        }
        
        if (!baseAgent.HaveCondition(Conditions.GO_HOME))
        {
            return TaskStatus.COMPLETED;
        }

        return TaskStatus.NOT_COMPLETED;
    }
}
