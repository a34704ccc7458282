/*
 * Tutorial quest that shows the worker count out of 5. Once WorkerManager reports five or more
 * workers, it completes and moves the tutorial to the TutorialFood stage.
 */
using UnityEngine;

public class QuestPeople : BaseQuest
{
    private string m_questText;
    private int m_needPeople = 5;

    protected override void OnCreate()
    {
        m_isTutorialQuest = true;
    }

    protected override void OnUpdate()
    {
        UpdateStats();

        if (WorkerManager.instance.workerCount >= m_needPeople)
        {
            Complete();
            TutorialGUI.instance.SetStage(new TutorialFood());
        }
    }

    private void UpdateStats()
    {
        m_questInfo.SetCaptionText(WorkerManager.instance.workerCount.ToString() + "/" + m_needPeople.ToString() + " " + m_questText);
    }

    protected override void UpdateText()
    {
        m_questText = Localization.GetText("quest_people", Language.NULL);
        UpdateStats();
    }
}
