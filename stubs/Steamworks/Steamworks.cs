// Stand-in for the Steam platform services (Steamworks.NET and its SteamManager): Steam is always
// initialised, the game's language is "english", and achievements are kept in memory for the run.
// There is no Steam client and no network.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamManager
    {
        public static bool Initialized => true;
    }

    public static class SteamAPI
    {
        /// <summary>No callback is ever pending: nothing comes from a Steam client here.</summary>
        public static void RunCallbacks() { }

        /// <summary>There is no client connection to close; the achievements stay for the rest of the run.</summary>
        public static void Shutdown() { }
    }

    public static class SteamUserStats
    {
        static HashSet<string> achieved = new HashSet<string>();

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = achieved.Contains(pchName);
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            achieved.Add(pchName);
            return true;
        }

        /// <summary>The achievements are already kept; there is no server to send them to.</summary>
        public static bool StoreStats() => true;
    }

    public static class SteamApps
    {
        public static string GetCurrentGameLanguage() => "english";
    }
}
