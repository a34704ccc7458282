/*
 * Panel listing the agents a church is resurrecting. Show stores the church, subscribes to its
 * added and removed events, and creates one icon for each agent already in beingRessurectedAgents.
 * OnDisable unsubscribes, destroys the icons and forgets the church. Each frame, Update passes
 * every agent's progress value to its icon. The caption is active only while at least one icon
 * exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ResUnitsGUI : MonoBehaviour
{
    [SerializeField]
    private GameObject m_buttonTemplate;
    [SerializeField]
    private Transform m_iconsHolder;
    [SerializeField]
    private GameObject m_caption;

    [SerializeField]
    private IconRendererObject m_archerIcon;
    [SerializeField]
    private IconRendererObject m_knightIcon;
    [SerializeField]
    private IconRendererObject m_knight2HIcon;
    [SerializeField]
    private IconRendererObject m_spearmanIcon;

    /// <summary>
    /// Maps each agent to its icon. Dictionary.Add throws on a duplicate agent, and Update looks up
    /// every church agent here, so both must hold the same agents.
    /// </summary>
    private Dictionary<Agent, ResUnitIcon> m_icons = new Dictionary<Agent, ResUnitIcon>();

    private Church m_church;

    public void Show(Church church)
    {
        m_church = church;

        m_church.onResAgentAdded += OnAgentAdded;
        m_church.onResAgentRemoved += OnAgentRemoved;

        foreach (var agent in m_church.beingRessurectedAgents)
        {
            CreateUnitIcon(agent.Key);
        }

        m_caption.SetActive(m_icons.Count > 0);
    }

    private void OnDisable()
    {
        // Skipped when Show was never called, since there is then nothing to unsubscribe or
        // destroy.
        if (m_church)
        {
            m_church.onResAgentAdded -= OnAgentAdded;
            m_church.onResAgentRemoved -= OnAgentRemoved;
            foreach (var it in m_icons)
                Destroy(it.Value.gameObject);
            m_icons.Clear();
            m_church = null;
        }
    }

    public void CreateUnitIcon(Agent agent)
    {
        GameObject g = Instantiate(m_buttonTemplate, m_iconsHolder);
        // Activated explicitly so the copy shows even when the template object is inactive.
        g.SetActive(true);
        Button3D b3D = g.GetComponent<Button3D>();
        // Picks the render model by agent type, then renders the icon at once.
        b3D.iconRenderObject = GetIRO(agent.agentType);
        b3D.RenderIconNow();
        m_icons.Add(agent, g.GetComponent<ResUnitIcon>());
        g.GetComponent<ResUnitIcon>().SetAgent(agent);
    }

    private IconRendererObject GetIRO(AgentType type)
    {
        switch (type)
        {
            case AgentType.ARCHER: return m_archerIcon;
            case AgentType.KNIGHT: return m_knightIcon;
            case AgentType.KNIGTS2H: return m_knight2HIcon;
            case AgentType.SPEARMAN: return m_spearmanIcon;
            // Any other agent type falls back to the archer icon.
            default: return m_archerIcon;
        }
    }

    private void Update()
    {
        foreach (var ins in m_church.beingRessurectedAgents)
        {
            // The indexer throws if the church holds an agent with no icon, so the events must
            // keep the icons in step.
            m_icons[ins.Key].SetProgressPrc(ins.Value);
        }
    }

    private void OnAgentAdded(Agent agent)
    {
        CreateUnitIcon(agent);
        m_caption.SetActive(m_icons.Count > 0);
    }
    private void OnAgentRemoved(Agent agent)
    {
        Destroy(m_icons[agent].gameObject);
        m_icons.Remove(agent);
        m_caption.SetActive(m_icons.Count > 0);
    }
}
