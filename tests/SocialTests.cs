/*
 * Tests SteamManager through its ISocialManager side on the simulated client, which the
 * constructor seeds with a friend, a blocked user and a stranger. The tests cover sign-in events,
 * rich presence built from activities, friend and block lists, name lookup, overlays that finish
 * only once closed, and join requests turned into invite events.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using Steamworks;
using Xunit;
using C = Steamworks.SimulatedSteamClient;

namespace Calviren.Platform.Steam.Tests
{
    public class SocialTests : SteamTestBase
    {
        /// <summary>
        /// IDs for the three seeded users; only their relationship flags differ.
        /// </summary>
        private const ulong FriendID = 11, BlockedID = 12, StrangerID = 13;

        /// <summary>
        /// A valid user ID of a non-Steam type, used to check that Steam-only calls refuse it.
        /// </summary>
        private record OtherUserID : NativeUserID
        {
            public override bool Valid => true;
            public override string StringValue => "other";
        }

        public SocialTests()
        {
            C.Users.Add(new C.User { ID = FriendID, Name = "Friend", Relationship = EFriendFlags.k_EFriendFlagImmediate });
            C.Users.Add(new C.User { ID = BlockedID, Name = "Blocked", Relationship = EFriendFlags.k_EFriendFlagBlocked });
            C.Users.Add(new C.User { ID = StrangerID, Name = "Stranger" });
        }

        [Fact]
        public async Task SignInAndOutRaiseTheirEventsInOrder()
        {
            var user = await Start();
            var events = new List<(SocialUserEventType, ILocalUser)>();
            // The handler records SignedInUser at each event, so WillLogOut still sees the user
            // and LoggedOut sees null.
            Social.OnUserEvent += (sender, type) => events.Add((type, sender.SignedInUser));
            await Social.SignInPrimary(false);
            // A second sign-in while already signed in raises no second LoggedIn.
            await Social.SignInPrimary(false);
            Assert.Same(user, Social.SignedInUser);
            await Social.SignOut();
            Assert.Null(Social.SignedInUser);
            Assert.Equal(new (SocialUserEventType, ILocalUser)[]
            {
                (SocialUserEventType.LoggedIn, user), (SocialUserEventType.WillLogOut, user), (SocialUserEventType.LoggedOut, null)
            }, events);
            foreach (SocialManagerFeature feature in Enum.GetValues(typeof(SocialManagerFeature)))
                Assert.True(Social.SupportsFeature(feature));
        }

        [Fact]
        public async Task SignInFailsWhileLoggedOff()
        {
            // Start still succeeds while logged off; only sign-in fails, with NotLoggedIn.
            C.LoggedOn = false;
            await Start();
            var error = await Assert.ThrowsAsync<PlatformErrorException>(async () => await Social.SignInPrimary(false));
            Assert.Equal(SocialErrorCode.NotLoggedIn, error.Error.SocialErrorCode);
            Assert.Null(Social.SignedInUser);
        }

        /// <summary>
        /// Each row gives the title and details overrides and the expected rich presence. Keys
        /// become tokens with a leading # and with dots or hyphens turned to underscores, so
        /// title.main gives #title_main and details-key gives #details_key. With neither override,
        /// the title token is the display value itself, as in the first row.
        /// </summary>
        [Theory]
        [InlineData(null, null, "#title_main", null, null)]
        [InlineData("raw", null, "#RawTitle", "Raw", null)]
        [InlineData(null, "raw", "#TitleWithRawDetails", "#title_main", "Raw details")]
        [InlineData(null, "key", "#TitleWithDetails", "#title_main", "#details_key")]
        [InlineData("raw", "raw", "#RawTitleWithRawDetails", "Raw", "Raw details")]
        public async Task SetActivitySetsTheRichPresenceForEachTitleAndDetails(string title, string details, string display, string rpTitle, string rpDetails)
        {
            await Start();
            var activity = new Definition { Name = "Menu", TitleKey = "title.main", DetailsKey = details == "key" ? "details-key" : null };
            var data = new DynamicActivityData { ConnectString = "+join 1", PartyID = "party", PartySize = 3 };
            if (title == "raw")
                data.OverrideTitle = new ActivityString(ActivityStringType.RawString, "Raw");
            if (details == "raw")
                data.OverrideDetails = new ActivityString(ActivityStringType.RawString, "Raw details");
            await Social.SetActivity(activity, data);
            Assert.Equal(display, C.RichPresence["steam_display"]);
            Assert.Equal(rpTitle, C.RichPresence.GetValueOrDefault("RPTitle"));
            Assert.Equal(rpDetails, C.RichPresence.GetValueOrDefault("RPDetails"));
            Assert.Equal("+join 1", C.RichPresence["connect"]);
            Assert.Equal("party", C.RichPresence["steam_player_group"]);
            // PartySize 3 is stored as the string 3.
            Assert.Equal("3", C.RichPresence["steam_player_group_size"]);
            // Stopping the activity clears every rich presence key.
            await Social.StopCurrentActivity(ActivityResult.Close);
            Assert.Empty(C.RichPresence);
        }

        [Fact]
        public async Task SetActivityRefusesRawTitleWithLocalizedDetailsOrNoSteamData()
        {
            await Start();
            var activity = new Definition { Name = "Menu", TitleKey = "title", DetailsKey = "details" };
            var rawTitle = new DynamicActivityData { OverrideTitle = new ActivityString(ActivityStringType.RawString, "Raw") };
            // A raw title with a localized details key is refused, though the rows above accept a
            // raw title with raw details or with no details.
            await Assert.ThrowsAsync<InvalidOperationException>(async () => await Social.SetActivity(activity, rawTitle));
            activity.HasSteamData = false;
            // An activity without Steam data throws ArgumentException.
            await Assert.ThrowsAsync<ArgumentException>(async () => await Social.SetActivity(activity, default));
        }

        [Fact]
        public async Task FriendAndBlockListsComeFromTheClient()
        {
            await Start();
            var friends = new List<NativeUserID>();
            var blocked = new List<NativeUserID>();
            await Social.GetFriendList(friends);
            await Social.GetBlockList(blocked);
            // Only the immediate friend is listed, not the stranger or the blocked user, and list
            // entries are the cached ID instances.
            Assert.Equal(new NativeUserID[] { SteamUserID.Cache.Get(FriendID) }, friends);
            Assert.Same(SteamUserID.Cache.Get(BlockedID), Assert.Single(blocked));
        }

        [Fact]
        public async Task GetNameWaitsForAStrangersName()
        {
            await Start();
            Assert.Equal("Friend", await Social.GetName(new SteamUserID(FriendID)));
            Assert.Equal("Stranger", await Social.GetName(new SteamUserID(StrangerID)));
            // ID 0 and a non-Steam ID both throw ArgumentException.
            await Assert.ThrowsAsync<ArgumentException>(async () => await Social.GetName(new SteamUserID(0)));
            await Assert.ThrowsAsync<ArgumentException>(async () => await Social.GetName(new OtherUserID()));
        }

        [Fact]
        public async Task OverlaysOpenOnTheirPageAndEndOnceClosed()
        {
            await Start();
            // A whitespace-only connect string throws.
            await Assert.ThrowsAsync<ArgumentException>(async () => await Social.InviteFriendsWithOverlay(" "));
            // AsTask turns each UniTask into a Task so that its state can be checked without
            // awaiting it.
            var profile = AsTask(Social.ViewProfile(new SteamUserID(FriendID)));
            Assert.Equal($"steamid/{FriendID}", C.OverlayPage);
            var invite = AsTask(Social.InviteFriendsWithOverlay("+join 1"));
            Assert.Equal("invite/+join 1", C.OverlayPage);
            // After 5.2 seconds both calls are still pending; clearing the overlay page lets them
            // finish.
            await Task.Delay(5200);
            Assert.False(profile.IsCompleted || invite.IsCompleted);
            C.OverlayPage = null;
            await Task.WhenAll(profile, invite);
        }

        [Fact]
        public async Task JoinRequestReachesOnGameInviteAccepted()
        {
            await Start();
            var accepted = new TaskCompletionSource<string>();
            Manager.OnGameInviteAccepted += (sender, connect) => accepted.SetResult(connect);
            C.Post(new GameRichPresenceJoinRequested_t { m_rgchConnect = "+join 7" });
            // The five-second limit makes a missing event fail the test instead of hanging it.
            Assert.Equal("+join 7", await accepted.Task.WaitAsync(TimeSpan.FromSeconds(5)));
        }

        private static async Task AsTask(UniTask task) => await task;
    }
}
