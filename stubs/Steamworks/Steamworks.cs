// Stand-in for Steamworks (Steamworks.NET): the Steam client is not running, so SteamAPI.Init and
// RestartAppIfNecessary answer false. Not Steamworks.NET's code; written from the game's calls.
using System.Text;

namespace Steamworks
{
    public struct AppId_t
    {
        public static readonly AppId_t Invalid = new AppId_t();
    }

    public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

    public static class SteamAPI
    {
        public static bool RestartAppIfNecessary(AppId_t unOwnAppID)
        {
            return false;
        }

        public static bool Init()
        {
            return false;
        }

        public static void Shutdown()
        {
        }

        public static void RunCallbacks()
        {
        }
    }

    public static class Packsize
    {
        public static bool Test()
        {
            return true;
        }
    }

    public static class DllCheck
    {
        public static bool Test()
        {
            return true;
        }
    }

    public static class SteamClient
    {
        public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t pFunction)
        {
        }
    }

    public static class SteamUtils
    {
        /// <summary>
        /// Always "english" here, whatever language the Steam client shows; Steamworks reports the
        /// client's own UI language.
        /// </summary>
        public static string GetSteamUILanguage()
        {
            return "english";
        }
    }

    public static class SteamFriends
    {
        public static void ActivateGameOverlayToWebPage(string pchURL)
        {
        }
    }
}
