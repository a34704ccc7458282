/// <summary>
/// Moves a market worker to its market's trading place; Enter assumes workPlace is a Market and
/// leaves movement and completion to WorkerMove.
/// </summary>
public class GoToTradingPlace : WorkerMove
{
    public static GoToTradingPlace Instance()
    {
        return new GoToTradingPlace();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        base.Enter(baseAgent);
        WorkerAgent worker = (baseAgent as WorkerAgent);
        baseAgent.SetTargetPos(((Market)(worker.workPlace)).tradingPlace.position, false);
    }
}
