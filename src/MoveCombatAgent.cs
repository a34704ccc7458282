/*
 * Adds combat exits to Move for Agent units. The move fails when the agent may attack while moving
 * and has enemies in attack radius, unless it is a player unit on the walls. It also fails when
 * the tower at the end of its wall path is held by a trebuchet. The cast agent is kept in ht for
 * subclasses.
 */
using UnityEngine;

public class MoveCombatAgent : Move
{
    protected Agent ht;

    public static MoveCombatAgent Instance()
    {
        return new MoveCombatAgent();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        base.Enter(baseAgent);
        ht = (Agent)baseAgent;
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        // CAN_ATTACK_WHILE_MOVING is consumed here, so the next move breaks off again only if the
        // flag is set anew.
        if (!baseAgent.HaveCondition(Conditions.PLAYER_UNIT_ON_WALLS) && baseAgent.HaveCondition(Conditions.CAN_ATTACK_WHILE_MOVING) && baseAgent.HaveCondition(Conditions.HAVE_ENEMIES_IN_ATTACK_RADIUS))
        {
            baseAgent.RemoveCondition(Conditions.CAN_ATTACK_WHILE_MOVING);
            return TaskStatus.FAILED;
        }

        //check for trebuchet on walls
        if (TowerOccuiedByTrebuchet())
            return TaskStatus.FAILED;
        //-----

        return base.Update(baseAgent);
    }

    public override void Exit(BaseAgent baseAgent)
    {
        base.Exit(baseAgent);
    }

    bool TowerOccuiedByTrebuchet()
    {
        if (ht.useOnWallPath
            && ht.inOnWallPath
            && ht.finalTargetWallPosition != null
            && ht.finalTargetWallPosition.isOnTopOfTower
            && ht.finalTargetWallPosition.occupiedByTrebuchet)
        {
            // If the agent is already inside the tower's combat area it is placed in that
            // building; the move fails either way.
            if (ht.finalTargetWallPosition.building is Tower && ((Tower)ht.finalTargetWallPosition.building).IsPointInCombatSize(ht.position))
            {
                ht.SetInsideBuilding(ht.finalTargetWallPosition.building);
                ht.AddCondition(Conditions.STAND_IN_BUILDING);
            }
            return true;
        }

        return false;
    }
}
