/*
 * Tutorial quest that completes once ResourceModifier.GetModificationsAmmount reports 60 or more
 * FOOD, then moves the tutorial to its TutorialFood2 stage.
 */
using UnityEngine;

public class QuestFood : BaseQuest
{
    private string m_questText;
    private int m_needFood = 60;

    protected override void OnCreate()
    {
        m_isTutorialQuest = true;
    }

    protected override void OnUpdate()
    {
        UpdateStats();

        if (ResourceModifier.GetModificationsAmmount(ResourceType.FOOD, true) >= m_needFood)
        {
            Complete();
            // Complete sets the destroy flag, so OnUpdate does not run again and the stage is set
            // only once.
            TutorialGUI.instance.SetStage(new TutorialFood2());
        }
    }

    private void UpdateStats()
    {
        m_questInfo.SetCaptionText(ResourceModifier.GetModificationsAmmount(ResourceType.FOOD, true).ToString() + "/" + m_needFood.ToString() + " " + m_questText);
    }

    protected override void UpdateText()
    {
        m_questText = Localization.GetText("quest_food", Language.NULL);
        UpdateStats();
    }
}
