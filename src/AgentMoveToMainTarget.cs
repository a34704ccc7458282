/*
 * Drives an agent toward its main target by reusing the enemy-building approach. It marks the
 * agent with ENEMY_MOVE_TO_MAIN_TARGET while the task runs, and fails as soon as
 * ENEMY_CAN_MOVE_TO_MAIN_TARGET is cleared.
 */
using UnityEngine;

public class AgentMoveToMainTarget : ApproachEnemyBuilding
{
    public new static AgentMoveToMainTarget Instance()
    {
        return new AgentMoveToMainTarget();
    }
    public override void Enter(BaseAgent baseAgent)
    {
        // ht is assigned before base.Enter, so the field already holds this agent during the base
        // call.
        ht = (Agent)baseAgent;
        base.Enter(baseAgent);

        ht.AddCondition(Conditions.ENEMY_MOVE_TO_MAIN_TARGET);
    }
    
    override public TaskStatus Update(BaseAgent baseAgent)
    {
        if(!baseAgent.HaveCondition(Conditions.ENEMY_CAN_MOVE_TO_MAIN_TARGET))
            return TaskStatus.FAILED;

        // Once a path exists and fewer than 10 units remain, moving in army is released.
        if(ht.pathFound && ht.navAI.remainingDistance < 10)
        {
            if(ht.HaveCondition(Conditions.ENEMY_MOVING_IN_ARMY))
                ht.ResetMovingInArmy();
        }
            
        return base.Update(baseAgent);
    }
    override public void Exit(BaseAgent baseAgent)
    {
        base.Exit(baseAgent);
        baseAgent.RemoveCondition(Conditions.ENEMY_MOVE_TO_MAIN_TARGET);
        ht.ResetMovingInArmy();
    }
    protected override bool addUseNearBuildingPos
    {
        get
        {
            return ht.enemy != ht.mainTarget;
        }
    }
}
