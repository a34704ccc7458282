/*
 * Info panel for a multi-unit selection. It groups the units by agent type and adds one item per
 * type, with its count, in enum order. Items call SelectGroup to narrow the selection to one type.
 * Hide destroys the items and clears the groups.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MultiplyUnitsInfoGUI : InfoGUI
{
    [SerializeField]
    private GameObject m_itemPrefab;
    [SerializeField]
    private VerticalLayoutGroup m_vlg;
    [SerializeField]
    private Transform m_iconContaner;
    public float m_itemHeight;

    private List<GameObject> m_icons = new List<GameObject>();
    private Dictionary<AgentType, List<Agent>> m_unitsByType = new Dictionary<AgentType, List<Agent>>();
    private List<Agent> m_agents = new List<Agent>();

    public void Show(Agent[] units)
    {
        m_agents = new List<Agent>(units);

        m_isShown = true;
        gameObject.SetActive(true);

        m_unitsByType.Clear();

        // For example, units [A, A, B] give groups A with 2 and B with 1, shown as two items.
        foreach (var unit in units)
        {
            if (!m_unitsByType.ContainsKey(unit.agentType))
            {
                m_unitsByType[unit.agentType] = new List<Agent>();
            }

            m_unitsByType[unit.agentType].Add(unit);
        }

        // Iterating over the enum values keeps the items in AgentType declaration order.
        foreach (var type in (AgentType[])System.Enum.GetValues(typeof(AgentType)))
        {
            if(m_unitsByType.ContainsKey(type))
            {
                var count = m_unitsByType[type].Count;

                var item = GameObject.Instantiate(m_itemPrefab, m_iconContaner);
                item.GetComponent<MUIItem>().Init(type, count, this);
                m_icons.Add(item);
            }
        }
    }

    public void SelectGroup(AgentType agentType)
    {
        // Throws if the type was not grouped by the last Show, and also after Hide, because Hide
        // clears the groups.
        var units = m_unitsByType[agentType];

        SelectionManager.instance.SelectUnits(units);
    }

    public override void Hide()
    {
        m_unitsByType.Clear();

        foreach(var icon in m_icons)
        {
            Destroy(icon);
        }
        m_icons.Clear();

        base.Hide();
    }

    public void DestroyAll()
    {
        while (m_agents.Count > 0)
        {
            // Each agent takes damage equal to its max health. The list is a copy, so the caller's
            // array is untouched.
            m_agents[0].TakeDamage(new DamageData(m_agents[0].maxHealth));

            m_agents.RemoveAt(0);
        }
    }

    private void IconClick(AgentType agentType)
    {

    }
}
