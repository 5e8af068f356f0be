/*
 * Local user backed by a Steam account, holding its logon state and the authentication tickets
 * obtained for it; the setters are internal, so only this assembly updates them.
 */
using Cysharp.Threading.Tasks;
using Steamworks;
using System.Diagnostics.CodeAnalysis;

namespace Calviren.Platform.Steam
{
    public class SteamUser : NativeLocalUser
    {
        #region Public properties
        /// <summary>
        /// The cast relies on the base holding the SteamUserID that this class's constructor passes
        /// in.
        /// </summary>
        public new SteamUserID NativeID => (SteamUserID) base.NativeID;

        /// <summary>
        /// Both tickets must be present; either one alone counts as no token.
        /// </summary>
        public override bool HasNetworkToken => (EncryptedAppTicket != null && SessionTicket != null);

        public bool LoggedOn { get; internal set; }
        public byte[]? EncryptedAppTicket { get; internal set; }
        public HAuthTicket SessionTicketHandle { get; internal set; }
        public byte[]? SessionTicket { get; internal set; }
        #endregion Public properties

        internal SteamUser(LocalUserID localID, SteamUserID steamID, string name, bool loggedOn) : base(localID, steamID, true)
        {
            Name = name;
            LoggedOn = loggedOn;
        }
    }
}
