/*
 * A stand task for a market worker that makes it face the same way as the market's trading place.
 */
using UnityEngine;

public class Trade : Stand
{

	public static Trade Instance()
	{
		return new Trade();
	}

	public override void Enter(BaseAgent baseAgent)
	{
		base.Enter(baseAgent);

		WorkerAgent worker = baseAgent as WorkerAgent;
		Market market = worker.workPlace as Market;
		Transform tradingPlace = market.tradingPlace;

		m_useLookAim = true;
		m_lookAim = tradingPlace.forward;
	}
}
