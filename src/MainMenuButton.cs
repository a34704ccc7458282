/*
 * Hover styling for a menu button: it swaps the text color and the highlight. Disabling the button
 * resets it, so it never reappears highlighted.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuButton : MonoBehaviour
{
    public TMP_Text m_text;

    public Color m_color;
    public Color m_colorMouseOver;

    public GameObject m_highlight;


    public void MouseOver()
    {
        m_text.color = m_colorMouseOver;
        m_highlight.SetActive(true);
    }

    public void MouseOut()
    {
        m_text.color = m_color;
        m_highlight.SetActive(false);
    }

    private void OnDisable()
    {
        MouseOut();
    }
}
