/*
 * Sends a neutral agent at walking pace to a random point, and on arrival hands it back to
 * standing by adding NEUTRAL_STAND.
 */
using UnityEngine;

public class GoToRandomPointInCell : Move
{
    public static GoToRandomPointInCell Instance()
    { 
        return new GoToRandomPointInCell();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        // Set before base.Enter runs, so the base move does not start the run animation; the walk
        // animation is played below instead.
        m_playRunAnimOnEnter = false;
        base.Enter(baseAgent);
        Neutral neutral = (Neutral)baseAgent;
        neutral.GoToRandomPoint();
        baseAgent.RemoveCondition(Conditions.NEUTRAL_GO_TO_RANDOM_POINT);
        neutral.SetMoveSpeedMultiplier(0.4f);
        neutral.PlayWalkAnim();
    }

    public override void OnCompleted(BaseAgent baseAgent)
    {
        base.OnCompleted(baseAgent);
        baseAgent.AddCondition(Conditions.NEUTRAL_STAND);
    }

    public override void Exit(BaseAgent baseAgent)
    {
        base.Exit(baseAgent);
        ((Agent)baseAgent).SetMoveSpeedMultiplier(1);
    }
}
