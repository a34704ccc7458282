/*
 * Handles an agent's death. Most agents leave a ragdoll and are destroyed after their dead time.
 * The ancient archer vanishes with an effect and is destroyed on the first Update. Non-worker
 * player agents are sent to Valhala instead of being destroyed here. Update never finishes, so the
 * task lasts until the agent is gone.
 */
using UnityEngine;

public class Dead : BaseTask
{
    /// <summary>
    /// The default of 1 is overwritten with the agent's dead time in Enter.
    /// </summary>
    float time = 1f;
    bool m_destroyed;
    bool m_canGoToValhala;

    public static Dead Instance()
    {
        return new Dead();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        time = baseAgent.deadTime;

        Agent a = baseAgent as Agent;
        bool appearingEnemy = (a != null && a.agentType == AgentType.ANCIENT_ARCHER);
        appearingEnemy = (a != null && a.agentType == AgentType.ANCIENT_ARCHER);

        if (!appearingEnemy)
            baseAgent.CreateRagdoll();
        else
        {
            FXManager.instance.CreateFX(FX_TYPE.ANCIENT_ARCHER_APPEAR, a.position);
            baseAgent.DestroyModel();
            // Zero time makes the first Update destroy the agent.
            time = 0;
        }
        
        m_canGoToValhala = false;
        if (a)
        {
            a.RestoreTagAndWalkable();
            a.EnableCollider(false);
            m_canGoToValhala = a.faction == Factions.PLAYER && !a.isWorker && !appearingEnemy;
        }

        if (m_canGoToValhala)
            GoToValhala(baseAgent);
        else
        {
            baseAgent.EnableNavAIMovement(false);
            baseAgent.rvo.enabled = false;
        }
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        // Valhala agents skip the countdown entirely; m_destroyed is set only on that path.
        if (!m_canGoToValhala && !m_destroyed)
        {
            time -= Time.deltaTime;
            if (time <= 0f)
                baseAgent.DestroyNow();
        }

        return TaskStatus.NOT_COMPLETED;
    }

    public override void Exit(BaseAgent baseAgent)
    {

    }

    void GoToValhala(BaseAgent baseAgent)
    {
        m_destroyed = true;
        ((Agent)baseAgent).GoToValhala();
    }
}
