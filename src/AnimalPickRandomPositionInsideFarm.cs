/*
 * Sends a farm animal to a random point inside its farm; the task completes when PATH_FOUND is
 * set, not when the animal arrives.
 */
using UnityEngine;

public class AnimalPickRandomPositionInsideFarm : BaseTask
{
    public static AnimalPickRandomPositionInsideFarm Instance()
    {
        return new AnimalPickRandomPositionInsideFarm();
    }
    public override void Enter(BaseAgent agent)
    {
        Animal animal = (Animal)agent;

        Vector3 walkTarget = animal.farm.GetRandomPointInFarm();

        animal.SetTargetPos(walkTarget, true);
    }
    override public TaskStatus Update(BaseAgent baseAgent)
    {
        if (baseAgent.HaveCondition(Conditions.PATH_FOUND))
        {
            return TaskStatus.COMPLETED;
        }

        return TaskStatus.NOT_COMPLETED;
    }
}
