/*
 * Shows the current screen resolution as width x height, refreshed every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenSizeDBG : MonoBehaviour
{
    [SerializeField]
    Text m_text = null;


    private void Update() {
        m_text.text = Screen.width.ToString() + "x" + Screen.height.ToString();
    }
}
