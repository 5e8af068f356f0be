// Stand-in for Steamworks.NET's SteamUser, over the simulated client. Tickets are bytes made from
// what identifies them; nothing is encrypted.
using System;
using System.Text;
using C = Steamworks.SimulatedSteamClient;

namespace Steamworks
{
    public static class SteamUser
    {
        public static CSteamID GetSteamID() => C.UserID;

        public static bool BLoggedOn() => C.LoggedOn;

        public static SteamAPICall_t RequestEncryptedAppTicket(byte[] pDataToInclude, int cbDataToInclude)
        {
            if (!C.LoggedOn)
                return SteamAPICall_t.Invalid;
            var data = pDataToInclude == null ? string.Empty : Convert.ToBase64String(pDataToInclude, 0, cbDataToInclude);
            // The ticket can be read through GetEncryptedAppTicket at once, before RunCallbacks
            // delivers the call result; Steam gives it only after EncryptedAppTicketResponse_t
            // arrives.
            C.EncryptedAppTicket = Encoding.UTF8.GetBytes($"{C.RunningApp}:{C.UserID.m_SteamID}:{data}");
            return C.Complete(new EncryptedAppTicketResponse_t { m_eResult = EResult.k_EResultOK });
        }

        public static bool GetEncryptedAppTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket)
        {
            var ticket = C.EncryptedAppTicket;
            pcbTicket = (uint) (ticket?.Length ?? 0);
            if (ticket == null || ticket.Length > cbMaxTicket)
                return false;
            ticket.CopyTo(pTicket, 0);
            return true;
        }

        public static HAuthTicket GetAuthTicketForWebApi(string pchIdentity)
        {
            if (!C.LoggedOn)
                return HAuthTicket.Invalid;
            var handle = new HAuthTicket((uint) C.NewHandle());
            C.AuthTickets.Add(handle.m_HAuthTicket);
            var ticket = Encoding.UTF8.GetBytes($"{pchIdentity}:{C.UserID.m_SteamID}:{handle.m_HAuthTicket}");
            var buffer = new byte[2560];
            ticket.CopyTo(buffer, 0);
            C.Post(new GetTicketForWebApiResponse_t { m_hAuthTicket = handle, m_eResult = EResult.k_EResultOK, m_cubTicket = ticket.Length, m_rgubTicket = buffer });
            return handle;
        }

        public static void CancelAuthTicket(HAuthTicket hAuthTicket) => C.AuthTickets.Remove(hAuthTicket.m_HAuthTicket);
    }
}
