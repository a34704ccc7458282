/*
 * Stands a combat agent and chooses its facing direction. On terrain with a formation it faces the
 * formation's forward. On its final wall position it faces outward from the wall, and before
 * reaching it, toward the next on-wall path point. Otherwise it faces an enemy building. While the
 * agent is on the wall, Update re-aims whenever the building's sideChanged flag changes. Exit also
 * constrains the agent inside the graph.
 */
using UnityEngine;

public class StandCombatAgent : Stand
{
    private bool m_sideChanged;
    private bool m_onWall;
    private Agent m_agent;

    public static StandCombatAgent Instance()
    {
        return new StandCombatAgent();
    }


    public override void Enter(BaseAgent baseAgent)
    {
        m_agent = (Agent) baseAgent;
        m_agent.ReleaseCombatLock();
        base.Enter(baseAgent);
        

        m_onWall = false;

        // The first matching case wins: a formation on terrain before wall targets, and wall
        // targets before enemy buildings. When no case matches, no aim is set here.
        if (baseAgent.HaveCondition(Conditions.HAVE_FORMATION) && baseAgent.surfaceType == SurfaceType.TERRAIN)
        {
            m_lookAim = m_agent.formation.forward;
            m_useLookAim = true;
        }
        else if (baseAgent.HaveCondition(Conditions.HAVE_FINAL_TARGET_ON_WALL_POSITION))
        {
            if (baseAgent.HaveCondition(Conditions.FINAL_TARGET_ON_WALL_POSITION_REACHED))
            {
                LookFromWall();
                
                m_onWall = true;
            }
            else
            {
                m_lookAim = m_agent.onWallPath.AimToNextPoint();
                m_useLookAim = true;
            }
        }
        else if (baseAgent.HaveCondition(Conditions.HAVE_ENEMY_BUILDING))
        {
            m_lookAim = (m_agent.enemy.position - m_agent.position).normalized;
            m_useLookAim = true;
        }
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        TaskStatus base_Status = base.Update(baseAgent);

        // Once the final wall position is cleared, m_onWall goes false and facing is no longer
        // rechecked.
        if (m_onWall)
        {
            if (m_agent.finalTargetWallPosition == null)
            {
                m_onWall = false;
                return base_Status;
            }
            
            if (m_agent.finalTargetWallPosition.building.sideChanged != m_sideChanged)
            {
                LookFromWall();
            }
        }

        return base_Status;
    }

    public override void Exit(BaseAgent baseAgent)
    {
        base.Exit(baseAgent);

        m_agent.ConstrainInsideGraph();
    }

    private void LookFromWall()
    {
        // The aim is the negated right vector, flipped again when the side is changed. Example:
        // right (1,0,0) gives (-1,0,0), or (1,0,0) when sideChanged is true.
        float mult = m_agent.finalTargetWallPosition.building.sideChanged ? -1f : 1f;
        m_lookAim = -m_agent.finalTargetWallPosition.right * mult;
        
        // Stored so that Update can detect a later flip of the side.
        m_sideChanged = m_agent.finalTargetWallPosition.building.sideChanged;
        
        m_useLookAim = true;
    }
}
