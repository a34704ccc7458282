/*
 * Quest of type QUEST_ARMY that counts living ARCHER agents and completes at 40 or more.
 */
using UnityEngine;

public class QuestArmy : BaseQuest
{
    private string m_questText;
    private int m_needWariors = 40;
    private int m_count = 0;

    protected override void OnCreate()
    {
        m_type = QuestType.QUEST_ARMY;
    }

    protected override void OnUpdate()
    {
        // The caption is written before the recount, so it shows the count from the previous pass;
        // the first pass shows 0.
        UpdateStats();

        m_count = 0;
        foreach (var agent in Game.instance.agents)
        {
            if (agent.agentType == AgentType.ARCHER && agent.alive)
                m_count += 1;
        }

        if (m_count >= m_needWariors)
        {
            Complete();
        }
    }

    private void UpdateStats()
    {
        m_questInfo.SetCaptionText(m_count.ToString() + "/" + m_needWariors.ToString() + " " + m_questText);
    }

    protected override void UpdateText()
    {
        m_questText = Localization.GetText("quest_archers", Language.NULL);
        UpdateStats();
    }
}
