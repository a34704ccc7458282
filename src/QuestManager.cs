/*
 * Runs the active quests each frame and drops the finished ones. The quests caption is shown when
 * the first quest is added and hidden when Update removes the last one. The static instance is
 * assigned in Start, so it is null until this object's Start has run.
 */
using System.Collections.Generic;
using QuestEnums;
using UnityEngine;

public class QuestManager : MonoBehaviour
{
    List<BaseQuest> m_quests = new List<BaseQuest>();
    static QuestManager m_instance;

    public static QuestManager instance
    {
        get
        {
            return m_instance;
        }
    }

    void Start()
    {
        m_instance = this;
    }
    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < m_quests.Count; i++)
        {
            var quest = m_quests[i];
            quest.Update(Time.deltaTime);

            if (quest.needDestroy)
            {
                quest.OnDestroy();
                m_quests.RemoveAt(i);
                // Stepping back stops the quest that shifted into slot i from being skipped.
                i--;
                
                if (m_quests.Count == 0)
                {
                    QuestsGUI.instance.HideCaption();
                }
            }
        }
    }

    public void AddQuest(BaseQuest quest)
    {
        if (m_quests.Count == 0)
        {
            QuestsGUI.instance.ShowCaption();
        }
        quest.Init();
        m_quests.Add(quest);

    }

    public void RemoveQuests()
    {
        // The decrement and increment cancel out, so i stays at 0 and each pass removes the first
        // quest until the list is empty.
        for (int i = 0; i < m_quests.Count; i--, i++)
        {
            m_quests[i].OnDestroy();
            m_quests.RemoveAt(i);
        }
    }


    public BaseQuest GetQuestTypeOf( QuestType type)
    {
        // Returns the first quest of that type, or null if there is none.
        for (int i = 0; i < m_quests.Count; i++)
        {
            if (m_quests[i].questType == type)
            {
                return m_quests[i];
            }
        }
        return null;
    }

}
