/*
 * Timed popup with a message about villagers. Each public Show variant writes its message,
 * activates the object and restarts a timer. Update fires the animator's hide trigger once the
 * timer passes m_showTime seconds, which defaults to 10.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NewPeopleGUI : MonoBehaviour
{
    [SerializeField]
    private float m_showTime = 10f;
    private float m_currShowTime;

    [SerializeField]
    private Animator m_anim;
    [SerializeField]
    private Text m_text;

    private bool m_shown;

    void Start()
    {
        Hide();
    }

    void Update()
    {
        if (m_shown)
        {
            // The timer only advances while m_shown is true, and clearing the flag makes the hide
            // trigger fire once per showing.
            m_currShowTime += Time.deltaTime;
            if(m_currShowTime > m_showTime)
            {
                m_shown = false;
                m_anim.SetTrigger("hide");
            }
        }
    }

    public void Show(int havePlacePeople, int noPlacePeople)
    {
        // Example: with 3 and 2, the text says 5 people visited and there was room for 3.
        m_text.text = (havePlacePeople + noPlacePeople).ToString() + " people visited your village. There was room for " + havePlacePeople.ToString() + " to stay.";
        Show();
    }

    public void ShowLost(int lostFromMood, int lostFromHunger)
    {
        // The text starts empty so the two optional parts can be appended. If both counts are
        // zero, the popup still shows, with empty text.
        m_text.text = "";
        if (lostFromMood > 0)
            m_text.text += lostFromMood.ToString() + " people left your village due to low mood.";
        if (lostFromHunger > 0)
            m_text.text += "\nYou lost " + lostFromHunger.ToString() + " people due to hunger.";

        Show();
    }

    public void ShowNoOne()
    {
        m_text.text = "No one visited your village.";
        Show();
    }

    private void Show()
    {
        gameObject.SetActive(true);
        m_currShowTime = 0f;
        m_shown = true;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
