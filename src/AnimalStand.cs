/*
 * Keeps an animal in the base stand behaviour for a random 10 to 15 seconds, then completes.
 */
using UnityEngine;

public class AnimalStand : Stand
{
    float time;

    public new static AnimalStand Instance()
    {
        return new AnimalStand();
    }
    override public void Enter(BaseAgent baseAgent)
    {
        base.Enter(baseAgent);
        time = Random.Range(10.0f, 15.0f);
    }

    override public TaskStatus Update(BaseAgent baseAgent)
    {
        // The base Update result is ignored; only the timer decides when this task ends.
        base.Update(baseAgent);
        time -= Time.deltaTime;
        if (time < 0)
        {
            return TaskStatus.COMPLETED;
        }

        return TaskStatus.NOT_COMPLETED;
    }

}
