/*
 * Tutorial quest that counts ARCHER agents in Game.instance.agents on each update, shows the count
 * out of 5 with the localized text, and completes once five are counted.
 */
using UnityEngine;

public class QuestArchers : BaseQuest
{
    private string m_questText;
    private int m_count = 0;
    private int m_needArchers = 5;

    protected override void OnCreate()
    {
        m_isTutorialQuest = true;
    }

    protected override void OnUpdate()
    {
        // The count restarts from zero on each pass, so agents removed from the list lower it.
        // Liveness is not checked here.
        m_count = 0;
        foreach (var agent in Game.instance.agents)
        {
            if (agent.agentType == AgentType.ARCHER)
                m_count += 1;
        }

        UpdateStats();

        if (m_count >= m_needArchers)
        {
            Complete();
        }
    }

    private void UpdateStats()
    {
        m_questInfo.SetCaptionText(m_count.ToString() + "/" + m_needArchers.ToString() + " " + m_questText);
    }

    protected override void UpdateText()
    {
        m_questText = Localization.GetText("quest_archers", Language.NULL);
        UpdateStats();
    }
}
