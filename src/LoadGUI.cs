/*
 * Runs the in-game load menu. It registers itself as the static instance on Start. LoadSave shows
 * the loading screen, leaves main-menu mode, loads the selected save by name and hides this menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadGUI : IngameMenuGUI
{
    [SerializeField]
    private SavesList m_saveList;

    [SerializeField]
    private GameSettingsInfoGUI m_gameSettingsInfoGUI;
    public GameSettingsInfoGUI gameSettingsInfoGUI { get { return m_gameSettingsInfoGUI; } }

    private static LoadGUI m_instance;
    public static LoadGUI instance { get { return m_instance; } }

    private void Start()
    {
        m_instance = this;
    }

    public void Close()
    {
        // Closing goes through MainGUI instead of disabling the object directly.
        MainGUI.instance.HideIngameMenu(this);
    }

    public void LoadSave()
    {
        // Nothing happens while the selected save name is empty.
        if(m_saveList.selectedSave != "")
        {
            LoadingGUI.instance.Show(true);
            Game.IN_MAIN_MENU = false;
            Game.Load(m_saveList.selectedSave);
            gameObject.SetActive(false);
        }
    }

    public void DeleteSave()
    {
        m_saveList.DeleteSave();
    }
}
