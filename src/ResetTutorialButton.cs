/*
 * Turns the tutorial back on, both for this session and in PlayerPrefs for later launches, then
 * shows an info object.
 */
using UnityEngine;

public class ResetTutorialButton : MonoBehaviour
{
    [SerializeField]
    private GameObject m_info;

    public void ResetTutorial()
    {
        Game.TUTORIAL_ENABLED = true;
        PlayerPrefs.SetInt("TUTORIAL_ENABLED", 1);

        m_info.SetActive(true);
    }
}
