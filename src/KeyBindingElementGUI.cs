/*
 * One row of the key-binding menu: it shows the key bound to its action, and a click shows a
 * localized prompt and asks the KeyBindingsGUI on its parent to capture the next key for this
 * action.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class KeyBindingElementGUI : MonoBehaviour
{
    [SerializeField]
    private TMP_Text m_buttonText;

    [SerializeField]
    private InputAction m_actionType;

    public InputAction actionType { get { return m_actionType; } }

    private KeyBindingsGUI m_keyBindingsGUI;

    private void OnEnable()
    {
        // Requires the parent object to carry KeyBindingsGUI; the lookup runs again on each
        // enable.
        m_keyBindingsGUI = transform.parent.GetComponent<KeyBindingsGUI>();

        LoadKey();
    }

    public void LoadKey()
    {
        var key = KeyBindings.GetKeyCode(m_actionType);
        m_buttonText.text = key.ToString();
    }

    public void PressAny()
    {
        m_buttonText.text = Localization.GetText("press_any_key", Language.NULL);
    }

    public void OnClick()
    {
        PressAny();
        m_keyBindingsGUI.WaitForInput(this);
    }
}
