/*
 * Base for quests that each own one QuestInfoGUI row. Init creates the row, subscribes UpdateText
 * to language changes, runs the OnCreate hook and then fills the text. Update calls OnUpdate until
 * Complete is called. Complete starts the row's blink and a three-second countdown that sets
 * needDestroy. OnDestroy unsubscribes and destroys the row.
 */
using UnityEngine;

public class BaseQuest
{
    protected bool m_isTutorialQuest;
    protected QuestInfoGUI m_questInfo;
    protected QuestType m_type;
    private float UPDATE_TIME = 1;
    private float m_destroyTime = 3;
    private float m_time;
    private bool m_inDestroy;
    private bool m_needDestroy;

    public bool needDestroy { get { return m_needDestroy; } }
    public bool isTutorialQuest { get => m_isTutorialQuest; }
    public QuestType questType { get => m_type; }

    public virtual void Init()
    {
        m_questInfo = QuestsGUI.instance.CreateQuestInfoGUI();
        Localization.instance.OnChangeLang += UpdateText;
        // OnCreate runs before UpdateText, so a subclass can set its type and flags before the
        // first caption is written.
        OnCreate();
        UpdateText();
    }

    protected virtual void OnCreate() { }

    public virtual void OnDestroy()
    {
        Localization.instance.OnChangeLang -= UpdateText;
        GameObject.Destroy(m_questInfo.gameObject);
    }

    public void Update(float dt)
    {
        m_time += dt;
        // m_time is never reset, so once a total of one second has passed, OnUpdate runs on every
        // call until Complete sets m_inDestroy.
        if(m_time > UPDATE_TIME && !m_inDestroy)
        {
            OnUpdate();
        }

        if (!m_needDestroy && m_inDestroy)
        {
            // This countdown uses Time.deltaTime, not the dt argument. needDestroy becomes true on
            // the first frame that pushes the remaining 3 seconds below zero.
            m_destroyTime -= Time.deltaTime;
            if (m_destroyTime < 0)
                m_needDestroy = true;
        }
    }

    protected virtual void OnUpdate() { }

    public void Complete()
    {
        m_inDestroy = true;
        m_questInfo.CompletedAnimation();
    }

    protected virtual void UpdateText() { }
}
