/*
 * Moves a neutral at half speed: the multiplier is 0.5 from entry and back to 1 on exit.
 */
using UnityEngine;

public class NeutralMove : Move
{
    public static NeutralMove Instance()
    {
        return new NeutralMove();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        base.Enter(baseAgent);
        ((Agent)baseAgent).SetMoveSpeedMultiplier(0.5f);
    }
    
    public override void Exit(BaseAgent baseAgent)
    {
        base.Exit(baseAgent);
        ((Agent)baseAgent).SetMoveSpeedMultiplier(1);
    }
}
