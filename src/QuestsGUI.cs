/*
 * Singleton quest list panel. It creates a QuestInfoGUI row under the list for each quest that
 * asks for one, and shows or hides a caption object that starts hidden. The instance is assigned
 * in Start.
 */
using UnityEngine;

public class QuestsGUI : MonoBehaviour
{
    [SerializeField]
    private QuestInfoGUI m_questInfoGUI_prefab;
    [SerializeField]
    private Transform m_questsList;
    [SerializeField]
    private GameObject m_caption;

    private static QuestsGUI m_instance;
    public static QuestsGUI instance { get { return m_instance; } }

    void Start()
    {
        m_instance = this;
        HideCaption();
    }

    public QuestInfoGUI CreateQuestInfoGUI()
    {
        return GameObject.Instantiate(m_questInfoGUI_prefab, m_questsList);
    }

    public void ShowCaption()
    {
        m_caption.SetActive(true);
    }

    public void HideCaption()
    {
        m_caption.SetActive(false);
    }
}
