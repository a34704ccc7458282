/*
 * Quest of type QUEST_TOWER that only shows its localized caption. It has no OnUpdate check and
 * never calls Complete itself.
 */
using UnityEngine;

public class QuestTower : BaseQuest
{
    private string m_questText;

    protected override void OnCreate()
    {
        m_type = QuestType.QUEST_TOWER;
    }

    private void UpdateStats()
    {
        m_questInfo.SetCaptionText(m_questText);
    }

    protected override void UpdateText()
    {
        m_questText = Localization.GetText("quest_tower", Language.NULL);
        UpdateStats();
    }
}
