/*
 * Sends a wild animal to a random point in its map cell, completing once a path is found.
 */
using UnityEngine;

public class AnimalPickRandomPositionInCell : BaseTask
{
    public static AnimalPickRandomPositionInCell Instance()
    {
        return new AnimalPickRandomPositionInCell();
    }
    public override void Enter(BaseAgent agent)
    {
        WildAnimal animal = (WildAnimal)agent;

        // The point is cell-relative, so the cell position is added; y is then taken from the
        // terrain so the target sits on the ground.
        Vector3 walkTarget = animal.cell.GetRandomPoint(false, MapCell.CellAreaType.INSIDE_ROUNDED) + animal.cell.position;
        walkTarget.y = Map.instance.terrain.SampleHeight(walkTarget);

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
