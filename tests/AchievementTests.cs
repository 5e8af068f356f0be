/*
 * Drives SteamAchievementManager against the simulated client. The constructor seeds the client's
 * achievements and stats, and each test starts the manager and initializes the achievements. The
 * tests then check that reads come from the client, that writes land on it, and that refused calls
 * leave the cache as it was. Achievements are looked up both by definition key and by native API
 * name, and a Dispose followed by Initialize must reread the client.
 */
using System;
using System.Threading.Tasks;
using Steamworks;
using Xunit;
using C = Steamworks.SimulatedSteamClient;

namespace Calviren.Platform.Steam.Tests
{
    public class AchievementTests : SteamTestBase
    {
        /// <summary>
        /// Four definitions cover the cases: one unlocked on the client, one progress achievement
        /// backed by the coins stat, one the client does not know, and one without Steam data.
        /// </summary>
        private readonly Definition _win = new Definition { Name = "Win", APIName = "WIN" };
        private readonly Definition _collect = new Definition { Name = "Collect", Type = AchievementType.Progress, APIName = "COLLECT", ProgressStatName = "coins" };
        private readonly Definition _gone = new Definition { Name = "Gone", APIName = "GONE" };
        private readonly Definition _noData = new Definition { Name = "NoData", HasSteamData = false };
        private readonly SteamAchievementManager _achievements;

        /// <summary>
        /// This runs after the base constructor has reset the client, so these values land on a
        /// fresh client; GONE gets no client entry.
        /// </summary>
        public AchievementTests()
        {
            C.Achievements["WIN"] = true;
            C.Achievements["COLLECT"] = false;
            C.Stats["coins"] = 3;
            _achievements = new SteamAchievementManager(Manager, new[] { _win, _collect, _gone, _noData });
        }

        [Fact]
        public async Task AchievementsAreReadFromAndStoredOnTheClient()
        {
            await Start();
            await _achievements.Initialize();
            Assert.True(_achievements.IsCompleted(new AchievementKey(_win), NativeLocalUserKey.PrimaryUser));
            Assert.False(_achievements.IsCompleted(new SteamNativeAchievementID("COLLECT"), NativeLocalUserKey.PrimaryUser));
            // Progress comes from the coins stat, 3 here, not from the achievement flag.
            Assert.Equal(3, _achievements.GetProgress(new SteamNativeAchievementID("COLLECT"), NativeLocalUserKey.PrimaryUser));

            // Writing 8 must reach both the client's stat and the manager's cache, as the next
            // four asserts check.
            await _achievements.SetProgress(new AchievementKey(_collect), NativeLocalUserKey.PrimaryUser, 8);
            await _achievements.Complete(new SteamNativeAchievementID("COLLECT"), Manager.PrimaryUser.LocalID);
            Assert.Equal(8, C.Stats["coins"]);
            Assert.True(C.Achievements["COLLECT"]);
            Assert.Equal(8, _achievements.GetProgress(new AchievementKey(_collect), NativeLocalUserKey.PrimaryUser));
            Assert.True(_achievements.IsCompleted(new AchievementKey(_collect), NativeLocalUserKey.PrimaryUser));
        }

        [Fact]
        public async Task UnlockingWhatSteamLacksFailsAndLeavesTheCache()
        {
            await Start();
            await _achievements.Initialize();
            // GONE is absent on the client, so both writes throw and the cache keeps false and 0.
            await Assert.ThrowsAsync<InvalidOperationException>(async () => await _achievements.Complete(new AchievementKey(_gone), NativeLocalUserKey.PrimaryUser));
            await Assert.ThrowsAsync<InvalidOperationException>(async () => await _achievements.SetProgress(new AchievementKey(_gone), NativeLocalUserKey.PrimaryUser, 1));
            Assert.False(_achievements.IsCompleted(new AchievementKey(_gone), NativeLocalUserKey.PrimaryUser));
            Assert.Equal(0, _achievements.GetProgress(new AchievementKey(_gone), NativeLocalUserKey.PrimaryUser));
            await Assert.ThrowsAsync<InvalidOperationException>(async () => await _achievements.Complete(new AchievementKey(_noData), NativeLocalUserKey.PrimaryUser));
            // An unknown native ID throws at once rather than reading as false, unlike a defined
            // key that the client lacks.
            Assert.Throws<ArgumentException>(() => _achievements.IsCompleted(new SteamNativeAchievementID("NONE"), NativeLocalUserKey.PrimaryUser));
        }

        [Fact]
        public async Task InitializeFailsWithoutStatsOrWithAFailedReply()
        {
            await Start();
            C.LoggedOn = false;
            // A logged-off client makes the stats request fail with k_EResultFail.
            var reply = await Assert.ThrowsAsync<SteamNativeException>(async () => await _achievements.Initialize());
            Assert.Equal(EResult.k_EResultFail, reply.EResult);
            _achievements.Dispose();
            // With no stats or achievements on the client, the second attempt must throw as well.
            C.Achievements.Clear();
            C.Stats.Clear();
            await Assert.ThrowsAsync<SteamNativeException>(async () => await _achievements.Initialize());
        }

        [Fact]
        public async Task InitializeAfterDisposeReadsFreshState()
        {
            await Start();
            await _achievements.Initialize();
            Assert.Equal(3, _achievements.GetProgress(new AchievementKey(_collect), NativeLocalUserKey.PrimaryUser));
            // Dispose lets the second Initialize read coins 5 and COLLECT true instead of the
            // cached 3 and false.
            _achievements.Dispose();
            C.Stats["coins"] = 5;
            C.Achievements["COLLECT"] = true;
            await _achievements.Initialize();
            Assert.Equal(5, _achievements.GetProgress(new AchievementKey(_collect), NativeLocalUserKey.PrimaryUser));
            Assert.True(_achievements.IsCompleted(new AchievementKey(_collect), NativeLocalUserKey.PrimaryUser));
        }
    }
}
