/*
 * Runs the standard enemy approach for a neutral at 1.3 times move speed, and sets the multiplier
 * back to 1 on exit.
 */
using UnityEngine;
using Pathfinding;

public class NeutralApproachEnemy : ApproachEnemyAgent
{
    public static NeutralApproachEnemy Instance()
    {
        return new NeutralApproachEnemy();
    }
    public override void Enter(BaseAgent baseAgent)
    {
        base.Enter(baseAgent);
        ((Agent)baseAgent).SetMoveSpeedMultiplier(1.3f);
    }

    public override void Exit(BaseAgent baseAgent)
    {
        base.Exit(baseAgent);
        ((Agent)baseAgent).SetMoveSpeedMultiplier(1);
    }
}
