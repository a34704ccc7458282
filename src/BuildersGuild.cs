/*
 * A building type that hands worker placement straight to BaseBuilding without changing it.
 */
using UnityEngine;

public class BuildersGuild : BaseBuilding
{
	public override void SetWorkerInPlace (WorkerAgent worker, bool inPlace)
	{
		base.SetWorkerInPlace (worker, inPlace);
	}
}
