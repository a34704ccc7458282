/*
 * Ties a resource modifier to a BaseAgent so it runs only while the agent is alive and it is day.
 * Each tick marks the agent HUNGRY when the change could not be applied, and clears that flag when
 * it could.
 */
using UnityEngine;

public class BaseAgentResourceModifier : ResourceModifier
{
    protected BaseAgent m_baseAgent;

    protected override void OnEnable()
    {
        base.OnEnable();

        m_baseAgent = GetComponent<BaseAgent>();
    }

    protected override bool UpdateChangeResource()
    {
        bool changed = base.UpdateChangeResource();

        if (changed)
            m_baseAgent.RemoveCondition(Conditions.HUNGRY);
        else
            m_baseAgent.AddCondition(Conditions.HUNGRY);

        return changed;
    }

    public override bool active
    {
        get
        {
            return m_baseAgent.dead == false && SunAndMoon.instance.isDay && base.active;
        }

        set
        {
            base.active = value;
        }
    }
}
