/*
 * Captures a new key for one binding row at a time: WaitForInput stores the row, and each Update
 * scans every KeyCode for one pressed this frame, saves it to KeyBindings, redraws the row and
 * stops waiting.
 */
using UnityEngine;

public class KeyBindingsGUI : MonoBehaviour
{
    private KeyBindingElementGUI m_currentAction;

    void Start()
    {
    }

    void Update()
    {
        if(m_currentAction != null)
        {
            foreach(KeyCode vKey in System.Enum.GetValues(typeof(KeyCode)))
            {
                if(Input.GetKeyDown(vKey))
                {
                    KeyBindings.SetKeyCode(m_currentAction.actionType, vKey);
                    m_currentAction.LoadKey();
                    m_currentAction = null;
                    return;
                }
            }
        }
    }

    public void WaitForInput(KeyBindingElementGUI action)
    {
        // Starting a new capture while another is pending restores the old row's key text in place
        // of its prompt.
        if(m_currentAction != null)
        {
            m_currentAction.LoadKey();
        }
        m_currentAction = action;
    }

    private void OnDisable()
    {
        // Disabling the menu cancels any pending capture.
        m_currentAction = null;
    }
}
