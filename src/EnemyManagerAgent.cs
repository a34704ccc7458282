/*
 * A non-moving agent without a healthbar that searches for wall targets on the way to the map's
 * main target. On enable it removes itself from the game's agent list, takes the main target, and
 * allows wood and stone walls to be picked when no path exists. It then switches to its hidden
 * siege behavior and thinks once. TryFindWalls moves it onto the terrain at a given point and
 * resets its path state, so the behavior can search from there.
 */
using UnityEngine;
using System.Collections.Generic;
using Pathfinding;
using DG.Tweening;

public class EnemyManagerAgent : Agent {

    [SerializeField]
    NearBuildingPositionType m_nearBuildingPositionType = NearBuildingPositionType.SIEGE_TOWER;

    public override void OnEnable() {
        // Set before base.OnEnable runs, so the base setup already sees it.
        m_needHealthbar = false;
        base.OnEnable();

        CreateBuildingHelperGraphSeeker();

		Game.instance.RemoveAgent(this);

        m_mainTarget = Map.instance.GetMainTarget();
        AddCondition(Conditions.ENEMY_HAVE_MAIN_TARGET);

        m_pickBuildingsWhenNoPathFilter = new Dictionary<BuildingType, bool>();
        m_pickBuildingsWhenNoPathFilter.Add(BuildingType.WOOD_WALL, true);
        m_pickBuildingsWhenNoPathFilter.Add(BuildingType.STONE_WALL, true);

        ChangeAIBehavior(new EnemyManagerHidenSiegeAgentBehavior());
        Think();

        // Movement is switched off after the first Think, so the agent plans without walking.
        m_navAI.canMove = false;

    }

	protected override void Think() {
        BaseThink();
    }

    public void TryFindWalls(Vector3 _position) {
        // The point is dropped onto the terrain surface before the agent moves there.
        _position.y = TerrainEditor.instance.terrain.SampleHeight(_position);
        position = _position;

        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
        }

        AddCondition(Conditions.CAN_ATTACK);
        RemoveCondition(Conditions.PATH_FOUND);

        // The nearest node is refreshed for the new position, which the next path search starts
        // from.
        m_navAI.UdateNearestNode(position);

    }

    public override NearBuildingPositionType nearBuildingPositionType {
        get {
            return m_nearBuildingPositionType;
        }
    }
}
