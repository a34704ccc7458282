/*
 * Main menu controller whose public methods toggle panels, open external pages and start a game.
 * Start shows the welcome panel only on the first main-menu load in a run. StartGame shows the
 * loading screen, clears Game.IN_MAIN_MENU and loads the Game scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuGUI : MonoBehaviour
{
    [SerializeField]
    private GameObject m_settingsGUI;

    [SerializeField]
    private GameObject m_loadGUI;

    [SerializeField]
    private LoadingGUI m_loadingGUI;

    [SerializeField]
    private GameObject m_about;

    [SerializeField]
    private GameObject m_menu;

    [SerializeField]
    private GameObject m_welcome;

    [SerializeField]
    private GameObject m_gameSettings;

    [SerializeField]
    private GameObject m_menuAllButtons;

    /// <summary>
    /// Static, so it survives scene reloads for the whole process, and nothing here resets it to
    /// false.
    /// </summary>
    private static bool m_welcomeShown = false;

    private void Start()
    {
        m_loadingGUI.Init();
        m_welcome.SetActive(!m_welcomeShown);
        m_welcomeShown = true;
        m_gameSettings.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void ShowSettings()
    {
        m_settingsGUI.SetActive(true);
    }

    public void ShowLoadGUI()
    {
        m_loadGUI.SetActive(true);
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    public void AddToWishlist()
    {
        AddToWishlistStatic();
    }

    public static void AddToWishlistStatic()
    {
        // Steam builds open the store page in the Steam overlay and GOG builds open it in the
        // browser. Any other build does nothing.
        if (BuildSettings.steamBuild)
        {
            Steamworks.SteamFriends.ActivateGameOverlayToWebPage("https://store.steampowered.com/app/1330460/Becastled/");
        }
        else if (BuildSettings.gogBuild)
        {
            Application.OpenURL("https://www.gog.com/game/becastled");
        }
    }

    public void ShowAbout()
    {
        m_about.SetActive(true);
        m_menu.SetActive(false);
    }

    public void ShowMenu()
    {
        m_about.SetActive(false);
        m_menu.SetActive(true);
    }

    public void OpenDiscordLink()
    {
        Application.OpenURL("https://discord.com/invite/EXAMPLE");
    }

    public void OpenMeldetecTwitter()
    {
        Application.OpenURL("https://twitter.com/example_dev_one");
    }

    public void OpenWelnonexTwitter()
    {
        Application.OpenURL("https://twitter.com/example_dev_two");
    }

    public void OpenSysalorTwitter()
    {
        Application.OpenURL("https://twitter.com/example_dev_three");
    }

    public void HideWelcome()
    {
        m_welcome.SetActive(false);
    }

    public void ShowGameSettings()
    {
        // The game settings panel replaces the menu buttons, and NewGameSettingsGUI.Hide brings
        // them back.
        ShowMainMenuButtons(false);
        m_gameSettings.SetActive(true);
    }

    public void StartGame()
    {
        // The loading screen is shown, and the main-menu flag is cleared, before the Game scene is
        // loaded.
        m_loadingGUI.Show(true);
        Game.IN_MAIN_MENU = false;
        SceneManager.LoadScene("Game");
    }

    public void ShowMainMenuButtons(bool flag)
    {
        m_menuAllButtons.SetActive(flag);
    }
}
