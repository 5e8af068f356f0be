// Stand-in for Steamworks.NET's SteamFriends, over the simulated client.
using System.Linq;
using C = Steamworks.SimulatedSteamClient;

namespace Steamworks
{
    public static class SteamFriends
    {
        public static string GetPersonaName() => C.PersonaName;

        /// <summary>Refuses a key over 64 or a value over 256 characters, as Steam does.</summary>
        public static bool SetRichPresence(string pchKey, string pchValue)
        {
            // A null value throws at this length check, and an empty one is stored as it is; Steam
            // deletes the key for either, and it also refuses more than 30 keys, which this stub
            // does not check.
            if (pchKey.Length > 64 || pchValue.Length > 256)
                return false;
            C.RichPresence[pchKey] = pchValue;
            return true;
        }

        public static void ClearRichPresence() => C.RichPresence.Clear();

        public static int GetClanCount() => C.Clans.Count;

        public static CSteamID GetClanByIndex(int iClan) => new CSteamID(C.Clans[iClan].ID);

        public static string GetClanName(CSteamID steamIDClan) => C.Clans.First(clan => clan.ID == steamIDClan.m_SteamID).Name;

        public static bool IsUserInSource(CSteamID steamIDUser, CSteamID steamIDSource)
        {
            return C.Clans.Any(clan => clan.ID == steamIDSource.m_SteamID && clan.Members.Contains(steamIDUser.m_SteamID));
        }

        /// <summary>
        /// This only records the page; Steam opens its overlay on it.
        /// </summary>
        public static void ActivateGameOverlayToWebPage(string pchURL) => C.OverlayPage = pchURL;

        public static void ActivateGameOverlayToUser(string pchDialog, CSteamID steamID) => C.OverlayPage = $"{pchDialog}/{steamID.m_SteamID}";

        public static void ActivateGameOverlayInviteDialogConnectString(string pchConnectString) => C.OverlayPage = "invite/" + pchConnectString;

        public static int GetFriendCount(EFriendFlags iFriendFlags) => C.Users.Count(user => (user.Relationship & iFriendFlags) != 0);

        public static CSteamID GetFriendByIndex(int iFriend, EFriendFlags iFriendFlags)
        {
            return new CSteamID(C.Users.Where(user => (user.Relationship & iFriendFlags) != 0).ElementAt(iFriend).ID);
        }

        /// <summary>
        /// False when the name is known here already (a friend, or a user looked up before); else
        /// the name arrives as a persona change through RunCallbacks.
        /// </summary>
        public static bool RequestUserInformation(CSteamID steamIDUser, bool bRequireNameOnly)
        {
            var user = C.FindUser(steamIDUser.m_SteamID);
            if (user == null || user.NameKnown)
                return false;
            user.LookedUp = true;
            C.Post(new PersonaStateChange_t { m_ulSteamID = user.ID, m_nChangeFlags = EPersonaChange.k_EPersonaChangeName });
            return true;
        }

        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            var user = C.FindUser(steamIDFriend.m_SteamID);
            return user != null && user.NameKnown ? user.Name : "[unknown]";
        }
    }
}
