// Stand-in for Steamworks.NET's SteamApps, over the simulated client.
using C = Steamworks.SimulatedSteamClient;

namespace Steamworks
{
    public static class SteamApps
    {
        public static bool GetCurrentBetaName(out string pchName, int cchNameBufferSize)
        {
            pchName = C.BetaBranch;
            return !string.IsNullOrEmpty(pchName);
        }

        public static int GetLaunchCommandLine(out string pszCommandLine, int cubCommandLine)
        {
            pszCommandLine = C.LaunchCommandLine ?? string.Empty;
            return pszCommandLine.Length;
        }

        public static string GetCurrentGameLanguage() => C.Language;

        /// <summary>True only for the DLC that the user owns.</summary>
        public static bool BIsSubscribedApp(AppId_t appID) => C.OwnedDLC.Contains(appID.m_AppId);
    }
}
