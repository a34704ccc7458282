/*
 * Keeps a siege ladder parked and facing its enemy wall. Update fails on SIEGE_INACTIVE, and
 * destroys a SiegeLadder once its enemy is dead or gone. The first time the ladder faces its
 * target, it marks SIEGE_STAND_NEAR_WALL, plays the near-wall animation, and claims near-building
 * positions on the enemy wall and on nearby walls and towers in the same wall zone.
 */
using System.Collections.Generic;
using UnityEngine;

public class SiegeStandNearWall : Stand
{
    SiegeLadderBase m_siegeLadderBase;

    public static SiegeStandNearWall Instance()
    {
        return new SiegeStandNearWall();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        base.Enter(baseAgent);
        
        m_siegeLadderBase = (SiegeLadderBase)baseAgent;
        
        baseAgent.EnableNavAIMovement(false);
        baseAgent.StopInPosition();

        m_useLookAim = true;
        // The height component is removed before normalizing, so a height difference between
        // ladder and wall does not tilt the aim.
        m_lookAim = m_siegeLadderBase.enemy.position - m_siegeLadderBase.position;
        m_lookAim.y = 0;
        m_lookAim.Normalize();
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        base.Update(baseAgent);
        
        if (baseAgent.HaveCondition(Conditions.SIEGE_INACTIVE))
        {
            return TaskStatus.FAILED;
        }

        //если враг мертв и осадная штука лестница, то ломаем её
        if (m_siegeLadderBase.EnemyDeadOrNull() && baseAgent is SiegeLadder)
        {
            // The ladder takes damage equal to its own maximum health, and the task fails.
            m_siegeLadderBase.TakeDamage(new DamageData(m_siegeLadderBase.maxHealth));
            return TaskStatus.FAILED;
        }

        // The SIEGE_STAND_NEAR_WALL check makes this setup run once. Later frames skip it.
        if (m_lookAtTarget && !baseAgent.HaveCondition(Conditions.SIEGE_STAND_NEAR_WALL))
        {
            baseAgent.AddCondition(Conditions.SIEGE_STAND_NEAR_WALL);
            baseAgent.RemoveCondition(Conditions.SIEGE_NEED_AGENT_IN_PLACE);

            //играть анимацию перед стеной
            m_siegeLadderBase.PlayNearWallAnim();
            
            //Добавить позиции агентов в NearBuildingPositionsManager
            BaseBuilding enemyWall = (BaseBuilding) m_siegeLadderBase.enemy;
            // The enemy wall's positions are claimed with type NONE, while the neighbours found
            // below get AGENT.
            enemyWall.nearBuildingPositionsManager.SetMainAgentOfAllPositions(m_siegeLadderBase,
                NearBuildingPositionType.NONE);
            m_siegeLadderBase.AddAdditionalOccupiedNearBuildingPositions(enemyWall.nearBuildingPositionsManager);
            
            // Only the first on-wall position's zone is compared. If the enemy wall has no on-wall
            // positions, wallPosition stays null and no neighbour is added.
            CharacterWallPosition wallPosition = null;
            if (enemyWall.onWallPositionsList.Count > 0)
            {
                wallPosition = enemyWall.onWallPositionsList[0];
            }
            
            
            Dictionary<BuildingType, bool> wallBuildingFilter = new Dictionary<BuildingType, bool>();
            wallBuildingFilter.Add(BuildingType.WOOD_WALL, true);
            wallBuildingFilter.Add(BuildingType.STONE_WALL, true);
            wallBuildingFilter.Add(BuildingType.TOWER_WOOD, true);
            wallBuildingFilter.Add(BuildingType.TOWER_STONE, true);
            
            //найти здания поблизости
            List<BaseBuilding> nearBuildings = Map.instance.GetBuildingsInRadius(m_siegeLadderBase.position, 7, wallBuildingFilter, null);
            
            //добавить к занятым только те, что в той же группе
            List<BaseBuilding> buildingToAdd = new List<BaseBuilding>();

            foreach (var building in nearBuildings)
            {
                // The enemy wall is skipped because it was already claimed above.
                if(building == enemyWall) 
                    continue;
                        
                // A building without on-wall positions has no zone to compare.
                if (building.onWallPositionsList.Count <= 0)
                {
                    continue;
                }
                        
                if (wallPosition != null && building.onWallPositionsList[0].wallZoneID == wallPosition.wallZoneID)
                {
                    buildingToAdd.Add(building);
                }
            }

            foreach (var building in buildingToAdd)
            {
                building.nearBuildingPositionsManager.SetMainAgentOfAllPositions(m_siegeLadderBase,NearBuildingPositionType.AGENT);
                m_siegeLadderBase.AddAdditionalOccupiedNearBuildingPositions(building.nearBuildingPositionsManager);
            }
        }
        
        // This task never completes by itself. It ends only through the failure returns above.
        return TaskStatus.NOT_COMPLETED;
    }

    /// <summary>
    /// This empty override does not call Stand.Exit, so navigation movement is not turned back on
    /// here.
    /// </summary>
    public override void Exit(BaseAgent baseAgent)
    {
    }
}
