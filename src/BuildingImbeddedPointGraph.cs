/*
 * Building variant of the embedded point graph: enabling it destroys its GameObject, and its
 * handlers chain a building's built event to its graph updater's update event, which then builds
 * the point graph once.
 */
using UnityEngine;
using Pathfinding;

public class BuildingImbeddedPointGraph : ImbeddedPointGraph
{
	private BaseBuilding m_building = null;

	protected override void OnEnable()
	{
		Destroy(gameObject);
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		if (m_building != null)
		{
			m_building.onBuilt -= OnBuilt;
			m_building.graphUpdater.OnGraphUpdated -= OnGraphUpdated;
		}
	}

	private void OnBuilt(BaseBuilding building)
	{
		m_building.onBuilt -= OnBuilt;
		m_building.graphUpdater.OnGraphUpdated += OnGraphUpdated;

		if (Game.IN_SAVE_LOAD_GAME)
		{
			OnGraphUpdated();
		}
	}

	private void OnGraphUpdated()
	{
		m_building.graphUpdater.OnGraphUpdated -= OnGraphUpdated;
		CreateGraph();
	}
}
