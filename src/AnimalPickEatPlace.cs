/*
 * Reserves a free eat place on the animal's farm and sets it as the walk target. The task
 * completes once a path is found, or fails if the farm has no free place.
 */
using UnityEngine;

public class AnimalPickEatPlace : BaseTask
{
    bool m_fail;

    public static AnimalPickEatPlace Instance()
    {
        return new AnimalPickEatPlace();
    }

    public override void Enter(  BaseAgent agent )
    {
        m_fail = false;
        Animal animal = (Animal)agent;

        FarmEatPlace freeEatPlace = animal.farm.GetFreeEatPlace();
        if (freeEatPlace != null)
        {
            animal.SetEatPlace(freeEatPlace);
            animal.SetTargetPos(freeEatPlace.GetPosition(), true);
        }
        else
        {
            // Enter cannot return a status, so the failure is stored and reported on the first
            // Update.
            m_fail = true;
            return;
        }
    }

    override public TaskStatus Update(BaseAgent baseAgent)
    {
        if (m_fail)
        {
            return TaskStatus.FAILED;
        }

        if (baseAgent.HaveCondition(Conditions.PATH_FOUND))
        {
            return TaskStatus.COMPLETED;
        }

        return TaskStatus.NOT_COMPLETED;
    }
}
