/*
 * Shows a level, an experience count such as 40/100, a bar filled to that ratio and an optional
 * happiness bonus line. Show stores both modifiers and subscribes to their change events. Each
 * event refreshes the text and animates the bar, while the first draw in Show sets the bar at
 * once.
 */
using UnityEngine;
using TMPro;


public class LevelGUI : MonoBehaviour
{
    [SerializeField]
    private SimpleProgressBar m_bar;

    [SerializeField]
    private TextMeshProUGUI m_lvl;

    [SerializeField]
    private TextMeshProUGUI m_exp;

    [SerializeField]
    private TMP_Text m_mood;

    private LevelModifier m_levelModifier;

    private MoodModifier m_moodModifier;

    public void Show(LevelModifier lvlModifier, MoodModifier moodModifier)
    {
        m_levelModifier = lvlModifier;
        m_levelModifier.onExpChanged += OnExpChanged;

        m_moodModifier = moodModifier;
        // The mood modifier may be null; then the mood label is never written.
        if(m_moodModifier != null)
        {
            m_moodModifier.onMoodChanged += OnMoodChanged;
        }

        UpdateTextInfo();
        UpdateBar(true);
    }

    private void OnExpChanged(LevelModifier lvlModifier)
    {
        UpdateInfo();
    }

    private void OnMoodChanged(MoodModifier moodModifier)
    {
        UpdateInfo();
    }

    public void UpdateInfo()
    {
        // Guards calls that arrive before Show has stored a level modifier.
        if(m_levelModifier == null)
        {
            return;
        }

        UpdateTextInfo();
        UpdateBar(false);
    }

    private void UpdateTextInfo()
    {
        m_lvl.text = m_levelModifier.currentLvl.ToString();
        float curr = m_levelModifier.currentExp;

        int max = m_levelModifier.ExpToLvlUp();
        m_exp.text = curr.ToString() + "/" + max.ToString();

        if(m_moodModifier != null)
        {
            m_mood.text = Localization.GetText("happiness_bonus", Language.NULL) + " <sprite name=\"mood_ok\"> +" + m_moodModifier.currentMood.ToString();
        }
    }

    private void UpdateBar(bool isInstant)
    {
        float curr = m_levelModifier.currentExp;

        int max = m_levelModifier.ExpToLvlUp();

        // The bar takes the ratio of current to required experience, e.g. 40 of 100 gives 0.4.
        m_bar.Set(curr / max, isInstant);
    }

    private void OnDisable()
    {
        // After a re-enable, Show must run again before experience changes reach this view.
        if(m_levelModifier != null)
        {
            m_levelModifier.onExpChanged -= OnExpChanged;
        }
    }
}
