/*
 * One row in the quest list. It sets the caption and reward texts and fires the animator's blink
 * trigger when a quest completes.
 */
using TMPro;
using UnityEngine;

public class QuestInfoGUI : MonoBehaviour
{
    [SerializeField]
    private TMP_Text m_caption;
    [SerializeField]
    private TMP_Text m_reward;
    [SerializeField]
    private Animator m_anim;

    public void SetCaptionText(string captionText)
    {
        m_caption.text = captionText;
    }

    public void SetRewardText(string rewardText)
    {
        m_reward.text = rewardText;
    }

    public void CompletedAnimation()
    {
        m_anim.SetTrigger("blink");
    }
}
