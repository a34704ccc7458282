/*
 * Buttons on the demo completion screen: open an external invite page, add to the wishlist, or
 * return to the main menu.
 */
using UnityEngine;

public class DemoGameCompletedGUI : MonoBehaviour
{
    public void OpenDiscordLink()
    {
        Application.OpenURL("https://community.example/invite");
    }

    public void AddToWishlist()
    {
        MainMenuGUI.AddToWishlistStatic();
    }

    public void ExitToMainMenu()
    {
        Game.LoadMainMenu();
    }
}
