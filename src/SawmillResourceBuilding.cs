/// <summary>
/// Counts as producing only the workers in place that have either lumberjack condition.
/// </summary>
public class SawmillResourceBuilding : ResourceBuilding
{
	protected override int workersProducingResource
	{
		get
		{
			int num = 0;
			foreach (WorkerAgent item in m_building.workersInPlace)
			{
				if (item.HaveCondition(Conditions.WORKER_LUMMBERJACK_NEAR_TREE) || item.HaveCondition(Conditions.WORKER_LUMMBERJACK_HAVE_A_TREE))
				{
					num++;
				}
			}
			return num;
		}
	}
}
