/*
 * Ladder siege engine that reports the LADDER near-building position type. When its agent place is
 * freed before it stands near the wall, it takes damage equal to its maxHealth.
 */
using UnityEngine;
using Pathfinding;

public class SiegeLadder : SiegeLadderBase
{
    public override void OnEnable(){
        base.OnEnable();
    }

    public override void FreeAgentPlace(Agent agent){
        base.FreeAgentPlace(agent);

        // if agent leave wall position - let's kill ladder :)
        if(!HaveCondition(Conditions.SIEGE_STAND_NEAR_WALL)){
            TakeDamage(new DamageData(maxHealth));
        }
    }

    public override NearBuildingPositionType nearBuildingPositionType{
        get{
            return NearBuildingPositionType.LADDER;
        }
    }
}
