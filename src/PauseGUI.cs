/*
 * Pause menu. Showing it sets Game.instance.paused. Its buttons open the save and load menus
 * through MainGUI. Exit requests go through a confirmation box: ShowNoSaveMsgMainMenu or
 * ShowNoSaveMsgExitGame records which exit was asked for and sets the box's text id, and
 * ConfirmNoSave then carries out that exit.
 */
using UnityEngine;

public class PauseGUI : IngameMenuGUI
{
    [SerializeField]
    private GameObject m_saveGUI;
    [SerializeField]
    private GameObject m_loadGUI;

    [SerializeField]
    private GameObject m_noSaveMsg;
    [SerializeField]
    private LocalizedText m_noSaveMsgTxt;

    /// <summary>
    /// Records the chosen exit; it is set by the ShowNoSaveMsg methods before the box appears and
    /// read by ConfirmNoSave.
    /// </summary>
    private PauseGUINoSaveMSGType m_noSaveMSGType;

    public void ShowSaveGame()
    {
        MainGUI.instance.OpenIngameMenu(m_saveGUI.GetComponent<IngameMenuGUI>());
    }

    public void ShowLoadGame()
    {
        MainGUI.instance.OpenIngameMenu(m_loadGUI.GetComponent<IngameMenuGUI>());
    }

    public void ReturnToGame()
    {
        MainGUI.instance.HideIngameMenu(this);
    }

    public void ConfirmNoSave()
    {
        switch (m_noSaveMSGType)
        {
            case PauseGUINoSaveMSGType.MAIN_MENU:
                // The time scale is set back to 1 before leaving, so the main menu runs with
                // normal time flow.
                Time.timeScale = 1;
                Game.LoadMainMenu();
                break;
            case PauseGUINoSaveMSGType.EXIT_GAME:
                Application.Quit();
                break;
        }
    }

    public void ShowNoSaveMsgMainMenu()
    {
        m_noSaveMSGType = PauseGUINoSaveMSGType.MAIN_MENU;
        m_noSaveMsgTxt.SetId("exit_to_menu");
        m_noSaveMsg.SetActive(true);
    }

    public void ShowNoSaveMsgExitGame()
    {
        m_noSaveMSGType = PauseGUINoSaveMSGType.EXIT_GAME;
        m_noSaveMsgTxt.SetId("exit_game");
        m_noSaveMsg.SetActive(true);
    }

    public void HideNoSaveMsg()
    {
        m_noSaveMsg.SetActive(false);
    }

    public override void Show()
    {
        base.Show();
        Game.instance.paused = true;
    }

    public override void Hide()
    {
        base.Hide();
    }
}
