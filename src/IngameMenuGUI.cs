/*
 * Shows or hides an in-game menu by toggling its own GameObject; subclasses may override both.
 */
using UnityEngine;
using UnityEngine.UI;

public class IngameMenuGUI : MonoBehaviour
{
    public virtual void Show()
    {
        gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }
}
