/*
 * Result panel: Show activates it with exactly one of the win or defeat captions visible, and Hide
 * deactivates it.
 */
using UnityEngine;

public class GameOverGUI : MonoBehaviour
{
    [SerializeField]
    private GameObject m_winCaption;

    [SerializeField]
    private GameObject m_defeatCaption;

    public void Show(bool win)
    {
        m_winCaption.SetActive(win);
        m_defeatCaption.SetActive(!win);
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
