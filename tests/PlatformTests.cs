/*
 * Exercises SteamManager's platform side on the simulated client. Each test sets client values,
 * initializes the manager, and then checks what the manager reports or writes back to the client.
 * The tests cover launch data, user and log-on state, network tokens, ID parsing, DLC ownership,
 * profanity masking, the virtual keyboard, Steam-only extras and the scope tags on log lines.
 * LaunchArgs throws both before Initialize and after Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Steamworks;
using Xunit;
using C = Steamworks.SimulatedSteamClient;

namespace Calviren.Platform.Steam.Tests
{
    public class PlatformTests : SteamTestBase
    {
        [Fact]
        public async Task InitializeReadsTheClientAndDisposeShutsDown()
        {
            // Initialize reads these values. The launch line comes back as one argument, not split
            // on spaces, and latam maps to SpanishLatinAmerica.
            C.BetaBranch = "beta";
            C.OnSteamDeck = true;
            C.InBigPicture = true;
            C.LaunchCommandLine = "+connect host -dev";
            C.Language = "latam";
            await Manager.Initialize();
            Assert.Equal(AppID, Manager.GameID.AppID().m_AppId);
            Assert.Equal("beta", Manager.BetaBranchName);
            Assert.True(Manager.IsRunningOnSteamDeck);
            Assert.True(Manager.IsSteamInBigPictureMode);
            Assert.Equal(new[] { "+connect host -dev" }, Manager.LaunchArgs);
            Assert.Equal(PlatformLanguage.SpanishLatinAmerica, Manager.PlatformLanguage);
            // After Dispose the manager reports that it is not initialized, and LaunchArgs throws
            // again.
            Manager.Dispose();
            Assert.False(Manager.Initialized);
            Assert.Throws<InvalidOperationException>(() => Manager.LaunchArgs);
        }

        [Fact]
        public async Task InitializeFailsWithoutTheClientOrItsLaunch()
        {
            // LaunchArgs throws before any Initialize.
            Assert.Throws<InvalidOperationException>(() => Manager.LaunchArgs);
            // An invalid running app makes Initialize throw.
            C.RunningApp = AppId_t.Invalid;
            await Assert.ThrowsAsync<SteamNativeException>(async () => await Manager.Initialize());
            // A running app of 481, one above the game's 480, gives an exception with the message
            // Restarting game, and the manager stays uninitialized.
            C.RunningApp = new AppId_t(AppID + 1);
            var restart = await Assert.ThrowsAsync<SteamNativeException>(async () => await Manager.Initialize());
            Assert.Equal("Restarting game", restart.Message);
            Assert.False(Manager.Initialized);
        }

        [Fact]
        public async Task EmptyClientValuesGiveEmptyResults()
        {
            // The base constructor sets no beta branch, command line or language, so these read
            // back as empty or Unknown rather than null.
            await Manager.Initialize();
            Assert.Equal(string.Empty, Manager.BetaBranchName);
            Assert.Empty(Manager.LaunchArgs);
            Assert.Equal(PlatformLanguage.Unknown, Manager.PlatformLanguage);
        }

        [Fact]
        public async Task PrimaryUserAndLocalUsersFollowTheClient()
        {
            var user = await Start();
            Assert.Equal(new SteamUserID(PlayerID), user.NativeID);
            Assert.Equal("Player", user.Name);
            Assert.True(user.LoggedOn);
            // RequestPrimaryUser hands back the same user object, while each RequestUser call
            // gives a new local ID.
            Assert.Same(user, await Manager.RequestPrimaryUser());
            var local = await Manager.RequestUser();
            Assert.NotEqual(user.LocalID, local.LocalID);
            Assert.NotEqual(local.LocalID, (await Manager.RequestUser()).LocalID);

            // Signing in first lets the test see SignedInUser cleared by the disconnect.
            await Social.SignInPrimary(false);
            C.LoggedOn = false;
            // The flag and the posted callback are set together so that client state and event
            // agree. The callback may be handled after Post returns, hence the polling.
            C.Post(new SteamServersDisconnected_t { m_eResult = EResult.k_EResultFail });
            await WaitFor(() => !user.LoggedOn);
            Assert.Null(Social.SignedInUser);
            C.LoggedOn = true;
            C.Post(new SteamServersConnected_t());
            await WaitFor(() => user.LoggedOn);
        }

        [Fact]
        public async Task NetworkTokenComesFromTheClientAndIsRevoked()
        {
            var user = await Start();
            // A token request with an identifier fills both the encrypted app ticket and a session
            // ticket whose handle the client holds.
            await Manager.RequestNetworkToken(NativeLocalUserKey.PrimaryUser, new RequestNetworkTokenParams { AuthTicketIdentifier = "backend" });
            Assert.True(user.HasNetworkToken);
            Assert.NotEmpty(user.EncryptedAppTicket);
            Assert.Contains(user.SessionTicketHandle.m_HAuthTicket, C.AuthTickets);
            // The simulated client's ticket bytes begin with the identifier, a colon and the
            // player ID, which shows that the identifier reached it.
            Assert.StartsWith("backend:" + PlayerID, System.Text.Encoding.UTF8.GetString(user.SessionTicket));
            // Revoking drops the session ticket and removes the client's ticket handle.
            Manager.RevokeNetworkToken(NativeLocalUserKey.PrimaryUser);
            Assert.Null(user.SessionTicket);
            Assert.Empty(C.AuthTickets);
        }

        [Fact]
        public async Task NetworkTokenFailsWithoutIdentifierOrLogOn()
        {
            var user = await Start();
            // While logged off, the request fails with FailedToRetrieveNetworkToken.
            C.LoggedOn = false;
            var error = await Assert.ThrowsAsync<PlatformErrorException>(async () =>
                await Manager.RequestNetworkToken(NativeLocalUserKey.PrimaryUser, new RequestNetworkTokenParams { AuthTicketIdentifier = "backend" }));
            Assert.Equal(PlatformErrorCode.FailedToRetrieveNetworkToken, error.Error.PlatformErrorCode);
            C.LoggedOn = true;
            // Without an identifier only the encrypted app ticket is fetched; with no session
            // ticket, HasNetworkToken stays false.
            await Manager.RequestNetworkToken(NativeLocalUserKey.PrimaryUser, new RequestNetworkTokenParams());
            Assert.NotNull(user.EncryptedAppTicket);
            Assert.Null(user.SessionTicket);
            Assert.False(user.HasNetworkToken);
            // An unknown local user ID such as 99 throws instead of being ignored.
            Assert.Throws<InvalidOperationException>(() => Manager.RevokeNetworkToken(new LocalUserID(99)));
        }

        [Fact]
        public void UserIDsParsePrintAndCompareByValue()
        {
            // Parsing returns the cached instance for that number, and a non-numeric string gives
            // null.
            Assert.Same(SteamUserID.Cache.Get(PlayerID), Manager.TryParseNativeUserID(PlayerID.ToString()));
            Assert.Null(Manager.TryParseNativeUserID("player"));
            // ToString uses the record form with the wrapped value.
            Assert.Equal($"SteamUserID {{ Value = {PlayerID} }}", new SteamUserID(PlayerID).ToString());
            Assert.Equal("SteamNativeAchievementID { Value = WIN }", new SteamNativeAchievementID("WIN").ToString());
            Assert.Equal("SteamNativeDLCID { Value = 1001 }", new SteamNativeDLCID(new AppId_t(1001)).ToString());
            Assert.Equal(new SteamUserID(PlayerID), SteamUserID.Cache.Get(PlayerID));
            Assert.NotEqual(new SteamUserID(1), new SteamUserID(2));
            Assert.Equal(new SteamNativeAchievementID("WIN"), SteamNativeAchievementID.Cache.Get("WIN"));
            // Achievement IDs compare case-sensitively.
            Assert.NotEqual(new SteamNativeAchievementID("WIN"), new SteamNativeAchievementID("win"));
            Assert.Equal(new SteamNativeDLCID(new AppId_t(1001)), SteamNativeDLCID.Cache.Get(new AppId_t(1001)));
            // Zero is not a valid user ID.
            Assert.False(new SteamUserID(0).Valid);
        }

        [Fact]
        public async Task DLCOwnershipFollowsTheClient()
        {
            await Start();
            var byID = new SteamNativeDLCID(new AppId_t(Dlc.Identifier));
            // Ownership starts false and turns true once the client lists the DLC, and it answers
            // the same by definition key or by native ID.
            Assert.False(await Manager.QueryDLCOwnership(new DLCKey(Dlc), NativeLocalUserKey.PrimaryUser));
            C.OwnedDLC.Add(Dlc.Identifier);
            Assert.True(await Manager.QueryDLCOwnership(new DLCKey(Dlc), NativeLocalUserKey.PrimaryUser));
            Assert.True(await Manager.QueryDLCOwnership(byID, NativeLocalUserKey.PrimaryUser));
            // A DLC without Steam data reports not owned rather than throwing, while an app ID
            // that no definition names throws ArgumentException.
            Assert.False(await Manager.QueryDLCOwnership(new DLCKey(DlcWithoutSteamData), NativeLocalUserKey.PrimaryUser));
            await Assert.ThrowsAsync<ArgumentException>(async () =>
                await Manager.QueryDLCOwnership(new SteamNativeDLCID(new AppId_t(7)), NativeLocalUserKey.PrimaryUser));
        }

        [Fact]
        public async Task VirtualKeyboardIsSupportedOnlyInBigPicture()
        {
            // Outside Big Picture the keyboard is unsupported while account linking is supported;
            // the test reinitializes after turning Big Picture on before checking again.
            await Manager.Initialize();
            Assert.False(Manager.SupportsFeature(PlatformFeature.VirtualKeyboard));
            Assert.True(Manager.SupportsFeature(PlatformFeature.AccountLink));
            Manager.Dispose();
            C.InBigPicture = true;
            await Manager.Initialize();
            Assert.True(Manager.SupportsFeature(PlatformFeature.VirtualKeyboard));
        }

        [Fact]
        public async Task MaskProfanityUsesTheClientFilter()
        {
            // The filter masks words case-insensitively with one asterisk per letter: oh DARN it
            // becomes oh **** it.
            C.FilteredWords.Add("darn");
            await Manager.Initialize();
            var parameters = new MaskProfanityParameters { SourceUserID = new SteamUserID(PlayerID) };
            Assert.Equal("oh **** it", (await Manager.MaskProfanity("oh DARN it", parameters)).ResultString);
            var results = new List<MaskProfanityResult>();
            // The batch form appends one result per input, in input order.
            await Manager.MaskProfanity(new[] { "darn", "fine" }, parameters, results);
            Assert.Equal(new[] { "****", "fine" }, results.ConvertAll(result => result.ResultString));
            // Whitespace-only text passes through unchanged.
            Assert.Equal(" ", (await Manager.MaskProfanity(" ", parameters)).ResultString);
            // A null array or a null entry throws ArgumentNullException.
            await Assert.ThrowsAsync<ArgumentNullException>(async () => await Manager.MaskProfanity(null, parameters, results));
            await Assert.ThrowsAsync<ArgumentNullException>(async () => await Manager.MaskProfanity(new string[] { null }, parameters, results));
        }

        [Fact]
        public async Task VirtualKeyboardGivesTheTypedOrOriginalText()
        {
            await Manager.Initialize();
            var args = new VirtualKeyboardArgs { Title = "Name", MaxLength = 4, Text = "old" };
            // Outside Big Picture the keyboard call throws NotSupportedException.
            await Assert.ThrowsAsync<NotSupportedException>(async () => await Manager.ShowVirtualKeyboard(args));
            Manager.Dispose();
            C.InBigPicture = true;
            C.GamepadText = "typed";
            await Manager.Initialize();
            // Typed text is cut to MaxLength: typed with a limit of 4 gives type.
            Assert.Equal("type", await Manager.ShowVirtualKeyboard(args));
            // When the client returns no text, the original Text comes back.
            C.GamepadText = null;
            Assert.Equal("old", await Manager.ShowVirtualKeyboard(args));
        }

        [Fact]
        public async Task SteamExtrasForThePrimaryUser()
        {
            C.Clans.Add(new C.Clan { ID = 5, Name = "Guild", Members = { PlayerID } });
            C.Clans.Add(new C.Clan { ID = 6, Name = "Other" });
            await Manager.Initialize();
            // These primary-user calls throw until RequestPrimaryUser has run.
            Assert.Throws<InvalidOperationException>(() => Manager.SetRichPresenceForPrimary("status", "menu"));
            Assert.Throws<InvalidOperationException>(() => Manager.IsPrimaryUserInSource(5));
            await Manager.RequestPrimaryUser();
            Manager.SetRichPresenceForPrimary("status", "menu");
            Assert.Equal("menu", C.RichPresence["status"]);
            // A 65-character key is refused with SteamNativeException.
            Assert.Throws<SteamNativeException>(() => Manager.SetRichPresenceForPrimary(new string('k', 65), "menu"));
            var clans = new List<SteamClanInformation>();
            // The clan list holds every clan the client knows, 5 and 6, while membership is
            // checked per clan: the player is only in 5.
            Manager.GetClanMembershipsForPrimary(clans);
            Assert.Equal(new[] { new SteamClanInformation(5, "Guild"), new SteamClanInformation(6, "Other") }, clans);
            Assert.True(Manager.IsPrimaryUserInSource(5));
            Assert.False(Manager.IsPrimaryUserInSource(6));
            // The client records the overlay page exactly as given.
            Manager.ActivateGameOverlayToWebPage("https://example.org");
            Assert.Equal("https://example.org", C.OverlayPage);
        }

        [Fact]
        public async Task LogLinesCarryTheOpenScopesDomain()
        {
            // Console output is captured because the Debug stub writes there; the finally block
            // restores it even when a step throws.
            var log = new StringWriter();
            var console = Console.Out;
            Console.SetOut(log);
            try
            {
                await Start();
                // WIN has a client entry but no definition, and GONE has a definition but no
                // client entry; together they produce the warnings and the error checked below.
                C.Achievements["WIN"] = false;
                var missing = new Definition { Name = "Gone", APIName = "GONE" };
                using var achievements = new SteamAchievementManager(Manager, new[] { missing });
                await achievements.Initialize();
            }
            finally
            {
                Console.SetOut(console);
            }
            var lines = log.ToString();
            // Each line carries the open scope tags: [Steam] alone for the App ID line and
            // [Steam][Platform] for achievement work. The Error and Warning prefixes come from the
            // Debug stub.
            Assert.Contains($"[Steam] Got App ID: {AppID}", lines);
            Assert.Contains("[Steam][Platform] Got user stats with result k_EResultOK", lines);
            Assert.Contains("Error: [Steam][Platform] The app defines no achievement named GONE.", lines);
            Assert.Contains("Warning: [Steam][Platform] Failed to get achievement GONE.", lines);
            Assert.Contains("Warning: [Steam][Platform] Achievement WIN was configured on Steam but lacks a definition!", lines);
        }

        /// <summary>
        /// Polls up to 1000 times at 5 ms, so at least five seconds, then asserts, so that a
        /// condition that never holds fails instead of hanging.
        /// </summary>
        private static async Task WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 1000 && !condition(); i++)
                await Task.Delay(5);
            Assert.True(condition());
        }
    }
}
