/*
 * A HUD button for one agent type that about once a second collects matching agents from
 * Game.instance.agents and selects them all on click. When none match, it hides its children and
 * shrinks to one unit high. Hovering shows a localized tooltip and enables a highlight image.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SelectAllUnitsByTypeGUI : MonoBehaviour
{
    [SerializeField]
    TMP_Text m_count = null;

    [SerializeField]
    AgentType m_agentType = AgentType.ARCHER;
    [SerializeField]
    string m_localizationId = "";

    [SerializeField]
    Image m_selection = null;


    /// <summary>
    /// Starts at zero so the first Update refreshes at once; UpdateUnits resets it to one second.
    /// </summary>
    float m_secTimer = 0;
    bool m_shown = true;
    bool m_newShown = true;
    RectTransform m_rectTransform = null;
    float m_initialHeight = 0f;

    List<Agent> m_agents = new List<Agent>();
    List<GameObject> m_childs = new List<GameObject>();


    void Start()
    {
        for(int i=0; i<transform.childCount; i++)
        {
            m_childs.Add(transform.GetChild(i).gameObject);
        }
        
        m_rectTransform = GetComponent<RectTransform>();
        m_initialHeight = m_rectTransform.sizeDelta.y;
    }

    void Update()
    {
        m_secTimer -= Time.deltaTime;

        if (m_secTimer < 0)
        {
            UpdateUnits();
        }
    }

    void UpdateUnits()
    {
        m_secTimer = 1;

        m_agents.Clear();
        foreach(Agent agent in Game.instance.agents)
        {
            // Matches the configured type; a TROLL button also counts every player-faction agent
            // except workers, whatever their type.
            if ((agent.agentType == m_agentType) || (agent.faction == Factions.PLAYER && m_agentType == AgentType.TROLL && agent.agentType != AgentType.WORKER)) 
            {
                m_agents.Add(agent);
            }
        }

        m_newShown = m_agents.Count > 0;

        // Children and height change only when visibility flips, not on every refresh.
        if (m_newShown != m_shown)
        {
            m_shown = m_newShown;
            ShowChilds(m_shown);
            gameObject.SetActive(false);
            gameObject.SetActive(true);//ForceRepaintList
        }
    }

    public void SelectAllAgents() 
    {
        // Refreshes first so the selection reflects current agents rather than the last timed
        // poll.
        UpdateUnits();

        if (m_agents.Count > 0)
        {       
            SelectionManager.instance.ResetObjectSelection();
            SelectionManager.instance.SelectUnits(m_agents);
        }
    }

    public void MouseOver()
    {
        // Offsets the button position by its full width and half its height to place the tooltip
        // anchor.
        Vector2 pos = m_rectTransform.position;
        pos.x +=    m_rectTransform.sizeDelta.x;
        pos.y +=    m_rectTransform.sizeDelta.y / 2f;
        InfoWindow.instance.ShowMenuButtonInfo(InfoWindow.instance.LocalPosition(pos), new Vector2(0, 0.5f), Localization.GetText(m_localizationId));
        m_selection.enabled = true;
    }
    public void MouseOut()
    {
        InfoWindow.instance.HideInfo();
        m_selection.enabled = false;
    }

    public void ShowChilds(bool flag)
    {
        for(int i=0; i<m_childs.Count; i++)
        {
            m_childs[i].SetActive(flag);
        }


        m_rectTransform.sizeDelta = new Vector2(m_rectTransform.sizeDelta.x, flag ? m_initialHeight : 1f);
    }
}
