/*
 * Sets a draining rate of one tenth of the agent's gold price per minute, so a price of 50 gives
 * -5.
 */
using UnityEngine;

public class AgentResourceModifier : BaseAgentResourceModifier
{
    private Agent m_agent;

    protected override void OnEnable()
    {
        base.OnEnable();

        m_agent = (Agent)m_baseAgent;

        m_baseAmmountPerMinute = -m_agent.GetComponent<PriceHolder>().price.gold / 10f;
    }
}
