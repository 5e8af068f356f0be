// Stand-in for Steamworks.NET's SteamUserStats, over the simulated client's achievements and stats.
// A name that the app does not define is refused with a warning through the hook.
using System.Linq;
using C = Steamworks.SimulatedSteamClient;

namespace Steamworks
{
    public static class SteamUserStats
    {
        /// <summary>
        /// False when the app defines no stat nor achievement. The reply fails while the user is
        /// logged off.
        /// </summary>
        public static bool RequestCurrentStats()
        {
            if (C.Achievements.Count == 0 && C.Stats.Count == 0)
                return false;
            C.Post(new UserStatsReceived_t { m_nGameID = C.RunningApp.m_AppId, m_eResult = C.LoggedOn ? EResult.k_EResultOK : EResult.k_EResultFail });
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            return C.Achievements.TryGetValue(pchName, out pbAchieved) || Refuse("achievement", pchName);
        }

        public static bool GetStat(string pchName, out int pData)
        {
            return C.Stats.TryGetValue(pchName, out pData) || Refuse("stat", pchName);
        }

        public static bool SetAchievement(string pchName)
        {
            if (!C.Achievements.TryGetValue(pchName, out var achieved))
                return Refuse("achievement", pchName);
            if (!achieved)
                C.UnstoredAchievements.Add(pchName);
            C.Achievements[pchName] = true;
            return true;
        }

        public static bool SetStat(string pchName, int nData)
        {
            if (!C.Stats.ContainsKey(pchName))
                return Refuse("stat", pchName);
            C.Stats[pchName] = nData;
            return true;
        }

        /// <summary>Sends the stored reply, and one for each achievement newly achieved.</summary>
        public static bool StoreStats()
        {
            C.Post(new UserStatsStored_t { m_nGameID = C.RunningApp.m_AppId, m_eResult = EResult.k_EResultOK });
            foreach (var name in C.UnstoredAchievements)
                C.Post(new UserAchievementStored_t { m_nGameID = C.RunningApp.m_AppId, m_rgchAchievementName = name });
            C.UnstoredAchievements.Clear();
            return true;
        }

        public static uint GetNumAchievements() => (uint) C.Achievements.Count;

        public static string GetAchievementName(uint iAchievement) => C.Achievements.Keys.ElementAt((int) iAchievement);

        private static bool Refuse(string kind, string name)
        {
            C.Warn($"The app defines no {kind} named {name}.");
            return false;
        }
    }
}
