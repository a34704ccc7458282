/*
 * Keeps a dead animal's agent from being destroyed by adding ANIMAL_DONT_DESTROY_AGENT on entry
 * and holding the task open while that flag stays set.
 */
using UnityEngine;

public class AnimalDead : Dead
{
    public new static AnimalDead Instance()
    {
        return new AnimalDead();
    }
    public override void Enter(BaseAgent baseAgent)
    {
        base.Enter(baseAgent);
        baseAgent.AddCondition(Conditions.ANIMAL_DONT_DESTROY_AGENT);
    }
    public override TaskStatus Update(BaseAgent baseAgent)
    {
        // This task never clears the flag itself, so base Update runs only after it is gone.
        if(baseAgent.HaveCondition(Conditions.ANIMAL_DONT_DESTROY_AGENT))
            return TaskStatus.NOT_COMPLETED; 
        return base.Update(baseAgent);
    }
}
