/*
 * Chooses a melee target from the agent's enemies list. An enemy already within reach, or a sole
 * enemy, is taken at once in Enter. Otherwise a multi-target path search starts from the agent
 * toward the graph nodes of up to MAX_ENEMIES_TO_CHECK enemies. OnPathFound then scores the
 * reachable ones and sets pathFound or pathFail, and Update polls those two flags.
 * CAN_UPDATE_CLOSEST_ENEMIES is removed for the whole search and added back in Exit.
 */
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;
using System.Linq;

public class PickClosestEnemyForMeleeCombat : BaseTask
{
    const int MAX_ENEMIES_TO_CHECK = 5;

    private bool pathFound;
    private bool pathFail;
    private List<AliveObject> targets;
    private AliveObject target;
    private Agent m_agent;

    private float m_searchTime;
    public static PickClosestEnemyForMeleeCombat Instance()
    {
        return new PickClosestEnemyForMeleeCombat();
    }
    public override void Enter(BaseAgent baseAgent)
    {
        pathFail = false;
        pathFound = false;
        target = null;
        targets = null;
        
        m_agent = (Agent)baseAgent;
        m_agent.RemoveCondition(Conditions.CAN_UPDATE_CLOSEST_ENEMIES);
        for (int i = 0; i < m_agent.enemies.Count; i++)
        {
            var enemyPos = m_agent.enemies[i].position;
            Vector3 diff = baseAgent.position - enemyPos;
            // Reach means a horizontal distance under attackRadius as measured by MagnitudeXZ and
            // a height difference under 0.65, so an enemy at the right distance but well above or
            // below is not taken here.
            if (HandyFunctions.MagnitudeXZ(diff) < m_agent.attackRadius && Mathf.Abs(diff.y) < 0.65f)
            {
                target = m_agent.enemies[i];
                pathFound = true;
                m_agent.SetEnemy(target);
                m_agent.AddCondition(Conditions.ENEMY_IN_ATTACK_RADIUS);
                return;
            }
        }
        // A sole enemy is picked without a path search and without setting ENEMY_IN_ATTACK_RADIUS.
        if (m_agent.enemies.Count == 1)
        {
            target = m_agent.enemies[0];
            m_agent.SetEnemy(target);
            pathFound = true;
            return;
        }
        targets = new List<AliveObject>();
        List<Vector3> targetsPostion = new List<Vector3>();
        // The first enemies in list order are checked, not the nearest. Enemies with no graph node
        // are skipped, and targets and targetsPostion are filled together so that index i of
        // targetsFound and vectorPaths matches targets[i].
        int max = Mathf.Min(MAX_ENEMIES_TO_CHECK, m_agent.enemies.Count);
        for (int i = 0; i < max; i++)
        {

            GraphNode unitsGraphNode = m_agent.enemies[i].unitsGraphNode;

            if (unitsGraphNode != null)
            {
                targets.Add(m_agent.enemies[i]);
                targetsPostion.Add((Vector3)unitsGraphNode.position);
            }
        }
        m_agent.closestEnemySeeker.StartMultiTargetPath(m_agent.position, targetsPostion.ToArray(), true, OnPathFound, 1);
        m_searchTime = Time.time;
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        if (pathFail)
        {
            return TaskStatus.FAILED;
        }
        if (pathFound)
        {
            return TaskStatus.COMPLETED;
        }
        baseAgent.UpdateRunAnimBlend(false);
        return TaskStatus.NOT_COMPLETED;
    }

    /// <summary>
    /// Cancels the pending search and lets closest enemies be updated again.
    /// </summary>
    public override void Exit(BaseAgent baseAgent)
    {
        ((Agent)baseAgent).closestEnemySeeker.CancelCurrentPathRequest(true);
        baseAgent.AddCondition(Conditions.CAN_UPDATE_CLOSEST_ENEMIES);
    }

    

    private void OnPathFound(Path path)
    {
        if (path.error)
        {
            pathFail = true;
            return;
        }
        MultiTargetPath multiPath = (MultiTargetPath)path;
        var grid = (GridGraph)AstarPath.active.graphs[0];
        Dictionary<AliveObject, float> targetDist = new Dictionary<AliveObject, float>();
        for (int i = 0; i < targets.Count; i++)
        {
            var t = targets[i];
            if (multiPath.targetsFound[i] && (!(t == null)))
            {
                float prio = 0;
                if (t is Agent)
                {
                    var otherAgent = (Agent)t;
                    if (otherAgent.agentType == AgentType.SIEGE_TOWER || otherAgent.agentType == AgentType.RAM || otherAgent.agentType == AgentType.CATAPULT)
                    {
                        prio = 2.5f;
                    }
                    // An agent on a tower or gate is skipped once the AssignsAsEnemy counts of all
                    // agents in that building add up to 9 or more.
                    if (otherAgent.surfaceType == SurfaceType.TOP_OF_TOWER_OR_GATE && otherAgent.building != null)
                    {
                        var agentInBuilding = Game.instance.GetAgentsInBuilding(otherAgent.building, otherAgent.faction);
                        var count = 0;
                        foreach (var agent in agentInBuilding)
                        {
                            count += Game.instance.AssignsAsEnemy(agent);
                        }
                        if (count >= 9)
                        {
                            continue;
                        }
                    }
                }

                // The score is path points times nodeSize, plus the AssignsAsEnemy count, plus
                // prio, and the lowest score wins. For example, 10 points with nodeSize 1, an
                // AssignsAsEnemy count of 2 and a siege engine give 10 + 2 + 2.5 = 14.5, so
                // crowded targets and siege engines are taken less.
                var nEnemies = Game.instance.AssignsAsEnemy(t);
                // A duplicate enemy keeps its first score.
                if (!targetDist.ContainsKey(t))
                    targetDist.Add(t, (float)multiPath.vectorPaths[i].Count * (float)grid.nodeSize + nEnemies + prio);
            }
        }
        if (targetDist.Count > 0)
        {
            // The loop returns on its first entry, so the lowest score is chosen.
            foreach (KeyValuePair<AliveObject, float> entry in targetDist.OrderBy(key => key.Value))
            {
                target = entry.Key;
                pathFound = true;
                m_agent.SetEnemy(target);
                return;
            }
        }
        // Reached when the search found no target or every found target was skipped.
        pathFail = true;
        return;

    }



    /// <summary>
    /// An interruption also cancels the search before the base handling runs.
    /// </summary>
    public override void OnInterrupt(BaseAgent baseAgent)
    {
        ((Agent)baseAgent).closestEnemySeeker.CancelCurrentPathRequest(true);
        base.OnInterrupt(baseAgent);
    }
}
