/*
 * Restart button that hides itself on enable unless the enemy wave is 1. Restarting shows the
 * loading screen and reloads the Game scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PauseGUIRestartButton : MonoBehaviour
{
    [SerializeField]
    private LoadingGUI m_loadingGUI;

    void OnEnable()
    {
        gameObject.SetActive(EnemyManager.instance.wave == 1);
    }

    public void RestartGame()
    {
        m_loadingGUI.Show(true);
        SceneManager.LoadScene("Game");
    }
}
