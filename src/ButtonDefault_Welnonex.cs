/*
 * Recolors a button's text for idle, hover and pressed states. Releasing returns the text to the
 * hover color, and disabling resets it to idle so a button hidden while hovered does not reappear
 * highlighted.
 */
using UnityEngine;
using TMPro;

public class ButtonDefault_Welnonex : MonoBehaviour 
{
    public TMP_Text m_text;

    public Color m_color;
    public Color m_colorMouseOver;
    public Color m_colorMouseDown;

    void Awake()
    {
        m_text.color = m_color;
    }

    public void MouseOver()
    {
        m_text.color = m_colorMouseOver;
    }

    public void MouseOut()
    {
        m_text.color = m_color;
    }

    public void MouseDown()
    {
        m_text.color = m_colorMouseDown;
    }

    public void MouseUp()
    {
        m_text.color = m_colorMouseOver;
    }

    void OnDisable()
    {
        MouseOut();
    }
}
