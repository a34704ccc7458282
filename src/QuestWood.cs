/*
 * Tutorial quest that shows stored wood out of 75. Once ResourceManager holds 75 or more wood, it
 * adds a 75-wood reward, completes, and moves the tutorial to the house-building stage.
 */
using UnityEngine;

public class QuestWood : BaseQuest
{
    private string m_questText;
    private int m_needWood = 75;
    private int m_reward = 75;

    protected override void OnCreate()
    {
        m_isTutorialQuest = true;
    }

    protected override void OnUpdate()
    {
        UpdateStats();

        if (ResourceManager.instance.wood >= m_needWood)
        {
            // Complete sets the destroy flag right after, so OnUpdate stops and the reward is
            // given only once.
            ResourceManager.instance.ChangeResource(ResourceType.WOOD, m_reward, true);
            Complete();
            TutorialGUI.instance.SetStage(new TutorialBuildHouses());
        }
    }

    private void UpdateStats()
    {
        // The cast to int drops the fractional part, so 74.9 wood shows as 74.
        m_questInfo.SetCaptionText(((int)ResourceManager.instance.wood).ToString() + "/" + m_needWood.ToString() + " " + m_questText);
    }

    protected override void UpdateText()
    {
        m_questText = Localization.GetText("quest_wood_collected", Language.NULL);
        UpdateStats();
    }
}
