/*
 * Turns an agent's combat into level progress. Each damage event grants m_expForHit, dying wipes
 * the progress within the current level unless the agent is at the cap, and resurrection raises
 * the restore event. After each level-up made by the base class, the agent reapplies its level
 * stats.
 */
using UnityEngine;

public class AgentLevelModifier : LevelModifier
{
    [SerializeField]
    private float m_expForHit = 10f;
    private Agent m_agent;
    protected override void OnEnable()
    {
        // Fetched before base.OnEnable because the base may call FindParentId, and its override
        // reads m_agent.id.
        m_agent = GetComponent<Agent>();
        base.OnEnable();
        m_agent.onDoDamage += OnDoDamage;
        m_agent.onDie += OnDie;
        m_agent.onResurrect += OnResurrect;
        m_maxLvl = 10;
    }
    protected override void OnDisable()
    {
        base.OnDisable();
        m_agent.onDoDamage -= OnDoDamage;
        m_agent.onDie -= OnDie;
        m_agent.onResurrect -= OnResurrect;
    }
    
    public override void FindParentId()
    {
        base.FindParentId();
        m_parentId = m_agent.id;
    }

    private void OnDoDamage(Agent attaker, AliveObject target)
    {
        if(target == null)
        {
            return;
        }

        AddExp(m_expForHit);
        if(target && target.dead)
        {            
            // A hit that leaves the target dead pays twice: with the default 10, a killing hit
            // yields 20 exp.
            AddExp(m_expForHit);
        }
    }

    private void OnDie(AliveObject aliveObject)
    {
        if(!isMaxLvl)
        {
            ResetExp();
        }
    }

    private void OnResurrect(Agent agent)
    {
        RestorLvl();        
    }

    protected override void LvlUp()
    {
        base.LvlUp();
        m_agent.ApplyLevelStats();
    }
}
