/*
 * Tracks achievement unlocks and progress stats through the Steamworks user-stats API, layered on
 * the shared base manager. Initialize registers three callbacks and requests current stats. It
 * then waits for the stats-received callback to record a result and builds a metadata array,
 * indexed in step with All, that holds each definition's Steam data and whether its achievement
 * and progress stat were found. Reads and writes first fill the primary user's cached state from
 * Steam once. Writes go straight to SteamUserStats, call StoreStats and update the base cache.
 * Dispose unregisters the callbacks and clears state so Initialize can run again.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Calviren.Platform;
using Cysharp.Threading.Tasks;
using Steamworks;

namespace Calviren.Platform.Steam
{
    public class SteamAchievementManager : AchievementManagerBase
    {
        /// <summary>
        /// Per-definition Steam info. A default entry (null NativeData, ExistsOnSteam false) marks
        /// a definition that lacks Steam data or that Initialize has not reached yet.
        /// </summary>
        private readonly struct Metadata
        {
            public ISteamAchievementData NativeData { get; init; }
            public bool ExistsOnSteam { get; init; }
        }

        private readonly SteamManager _platformManager;
        /// <summary>
        /// Sized to the definition count in the constructor and filled by Initialize at the same
        /// index as All, so entry i describes All[i].
        /// </summary>
        private readonly Metadata[] _metadatas;
        private Callback<UserAchievementStored_t> _onUserAchievementStored;
        private Callback<UserStatsReceived_t> _userStatsReceivedCallback;
        private Callback<UserStatsStored_t> _userStatsStoredCallback;
        /// <summary>
        /// Stays null until OnUserStatsReceived stores a result for this game; Initialize polls it
        /// to learn that the stats request finished.
        /// </summary>
        private EResult? _userStatsResult;
        /// <summary>
        /// Set once the primary user's state has been pulled from Steam, so later reads and writes
        /// skip that pull.
        /// </summary>
        private bool _cachedPrimaryUserAchievementsOnce;

        public SteamAchievementManager(SteamManager platformManager, IReadOnlyList<IAchievementDefinition> achievementDefinitions) : base(platformManager, achievementDefinitions)
        {
            _platformManager = platformManager;
            _metadatas = new Metadata[achievementDefinitions.Count];
        }

        /// <inheritdoc/>
        public override async UniTask Initialize(CancellationToken cancellationToken = default)
        {
            using PlatformLogger.DomainScope scope = new(Domain.Platform);

            // The callbacks are created before the request so that a handler is already attached
            // when the stats-received event arrives.
            _userStatsReceivedCallback = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
            _userStatsStoredCallback = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
            _onUserAchievementStored = Callback<UserAchievementStored_t>.Create(OnUserAchievementStored);
            // A false return means no request went out, so the code fails here instead of waiting
            // for a result.
            bool requestSucceeded = SteamUserStats.RequestCurrentStats();

            if (!requestSucceeded)
            {
                throw new SteamNativeException("Failed to request current stats. This may happen if there is not a single stat or achievement defined on Steamworks.");
            }

            SteamLogger.LogVerbose("Waiting for user stats...", Domain.Platform);
            // Polls each frame until the callback records a result; cancelling the token ends the
            // wait with an OperationCanceledException.
            await UniTask.WaitUntil(() => _userStatsResult.HasValue, cancellationToken: cancellationToken);
            SteamLogger.LogVerbose($"Got user stats with result {_userStatsResult}");            

            if (_userStatsResult != EResult.k_EResultOK)
            {
                throw new SteamNativeException(_userStatsResult.Value, $"Failed to fetch user stats with result: {_userStatsResult.Value}");
            }

            // Populate all achievements internal caches
            for (int i = 0; i < All.Count; i++)
            {
                IAchievementDefinition achievement = All[i];
                var nativeData = achievement.GetNativeData<ISteamAchievementData>();
                // A definition without Steam data keeps its default metadata entry, so later
                // lookups skip it and GetNativeDataOrThrow rejects it.
                if (nativeData == null)
                {
                    SteamLogger.LogWarn($"Achievement definition {achievement.Name} did not have Steam native data.", Domain.Platform);
                    continue;
                }

                // Check if the achievement or its progress stat no longer exists (this happens if it's been deleted from the backend)
                bool exists = true;
                // Only success matters here; the unlocked flag is read later by
                // CachePrimaryProgressIfNecessary.
                if (!SteamUserStats.GetAchievement(nativeData.APIName, out bool _))
                {
                    SteamLogger.LogWarn($"Failed to get achievement {nativeData.APIName}. An exception will be thrown if an attempt is made to unlock it. Has it been removed from the backend?");
                    exists = false;
                }

                // If this is a progress achievement, check if the stat exists
                if (achievement.Type == AchievementType.Progress)
                {
                    // A progress achievement also needs its int stat. A missing stat marks the
                    // whole entry as absent, even when the achievement itself exists.
                    if (!SteamUserStats.GetStat(nativeData.ProgressStatName, out int _))
                    {
                        SteamLogger.LogWarn($"Failed to get achievement progress stat ({nativeData.ProgressStatName}) for {nativeData.APIName}. An exception will be thrown if an attempt is made to unlock it. Has it been removed from the backend?");
                        exists = false;
                    }
                }
                
                // With ExistsOnSteam false, GetNativeDataOrThrow throws InvalidOperationException
                // when this achievement is set or completed.
                _metadatas[i] = new Metadata
                {
                    NativeData = nativeData,
                    ExistsOnSteam = exists
                };
            }

            // Check for achievements configured on Steam that lack a definition
            uint count = SteamUserStats.GetNumAchievements();
            // Reverse check: each Steam achievement index is mapped back to a definition by API
            // name through a linear search.
            for (uint i = 0; i < count; i++)
            {
                string apiName = SteamUserStats.GetAchievementName(i);
                int index = IndexOfAchievementData(apiName);
                if (index == -1)
                {
                    SteamLogger.LogWarn($"Achievement {apiName} was configured on Steam but lacks a definition!");
                }
            }

            // The base initializer runs last, after every metadata entry and callback is in place.
            await base.Initialize(cancellationToken);
        }

        public override void Dispose()
        {
            // Clearing the result matters: if it stayed set, a later Initialize would pass its
            // wait at once with the stale value.
            _cachedPrimaryUserAchievementsOnce = false;
            _userStatsResult = null;
            // The null-conditional calls let Dispose run even if Initialize never created the
            // callbacks.
            _userStatsReceivedCallback?.Unregister();
            _userStatsStoredCallback?.Unregister();
            _onUserAchievementStored?.Unregister();
            base.Dispose();
        }

        /// <inheritdoc/>
        public override int GetProgress(in AchievementKey achievement, in NativeLocalUserKey userKey)
        {
            // Fills the primary user's cached state before the base answers from its cache.
            CachePrimaryProgressIfNecessary();
            return base.GetProgress(achievement, userKey);
        }

        /// <inheritdoc/>
        public override bool IsCompleted(in AchievementKey achievement, in NativeLocalUserKey userKey)
        {
            CachePrimaryProgressIfNecessary();
            return base.IsCompleted(achievement, userKey);
        }

        /// <inheritdoc/>
        public override UniTask SetProgress(AchievementKey achievement, NativeLocalUserKey forUser, int progress, CancellationToken cancellationToken = default)
        {
            // This is the same one-time fill as the reads, done before the cached state is
            // overwritten below.
            CachePrimaryProgressIfNecessary();

            IAchievementDefinition definition = GetAchievement(achievement);
            // GetNativeDataOrThrow throws before any Steam call for a missing or absent entry. The
            // stat is written for the current Steam user whatever forUser is; forUser only picks
            // which cached entry SetCachedState updates.
            SteamUserStats.SetStat(GetNativeDataOrThrow(definition).ProgressStatName, progress);
            SteamUserStats.StoreStats();
            SetCachedState(definition, forUser, progress);
            // Everything above runs synchronously, so the returned task is already complete and
            // the token is not observed.
            return UniTask.CompletedTask;
        }

        /// <inheritdoc/>
        public override UniTask Complete(AchievementKey achievement, NativeLocalUserKey forUser, CancellationToken cancellationToken = default)
        {
            CachePrimaryProgressIfNecessary();

            IAchievementDefinition definition = GetAchievement(achievement);
            // Unlocks the achievement by API name and uploads it. The cache is marked completed
            // without waiting for any store callback.
            SteamUserStats.SetAchievement(GetNativeDataOrThrow(definition).APIName);
            SteamUserStats.StoreStats();
            SetCachedState(definition, forUser, true);
            return UniTask.CompletedTask;
        }

        // Steam does not offer a method to get the progress of any arbitrary user, so we have to cache progress upon first progress request
        private void CachePrimaryProgressIfNecessary()
        {
            // With no primary user yet, the flag stays false, so a later call retries the fill.
            if (_cachedPrimaryUserAchievementsOnce || (_platformManager.PrimaryUser == null))
            {
                return;
            }

            for (int i = 0; i < All.Count; i++)
            {
                IAchievementDefinition definition = All[i];
                ISteamAchievementData nativeData = _metadatas[i].NativeData;
                if (nativeData == null)
                {
                    continue;
                }

                // An achievement Steam cannot read is skipped, leaving its cached state untouched.
                if (!SteamUserStats.GetAchievement(nativeData.APIName, out bool unlocked))
                {
                    continue;
                }

                // A non-progress achievement is cached with progress 0 and its unlocked flag. For
                // a progress achievement, a missing stat skips the entry.
                int progress = 0;
                if ((definition.Type == AchievementType.Progress) && (!SteamUserStats.GetStat(nativeData.ProgressStatName, out progress)))
                {
                    continue;
                }

                SetCachedState(definition, NativeLocalUserKey.PrimaryUser, new(progress, unlocked));
            }

            // Set even when entries were skipped, so those entries are never re-read from Steam
            // here.
            _cachedPrimaryUserAchievementsOnce = true;
        }

        private void OnUserStatsStored(UserStatsStored_t param)
        {
        }

        private void OnUserStatsReceived(UserStatsReceived_t param)
        {
            // Check if this event is for the current game
            if (param.m_nGameID != _platformManager.GameID.m_GameID)
            {
                return;
            }

            // The ??= keeps the first result received for this game; later callbacks do not
            // replace it until Dispose clears it.
            _userStatsResult ??= param.m_eResult;
        }

        private void OnUserAchievementStored(UserAchievementStored_t param)
        {
            // Check if this event is for the current game
            if (param.m_nGameID != _platformManager.GameID.m_GameID)
            {
                return;
            }

            // Only logs. A Steam-side unlock with no matching definition changes no cached state.
            if (IndexOfAchievementData(param.m_rgchAchievementName) == -1)
            {
                SteamLogger.LogWarn("Steam achieved an achievement that lacked a definition!", Domain.Platform);
            }
        }

        /// <summary>
        /// Linear search by API name that returns the first matching index, or -1. Entries without
        /// native data compare as null, so they match only a null name.
        /// </summary>
        private int IndexOfAchievementData(string apiName)
        {
            // It shouldn't be too expensive to look through all of these considering the expected complexity of the game, and achievement lookups should cease to be needed after the initial cache population
            for (int i = 0; i < _metadatas.Length; i++)
            {
                if (_metadatas[i].NativeData?.APIName == apiName)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <inheritdoc cref="GetNativeData{TNativeData}()"/>
        private ISteamAchievementData GetNativeDataOrThrow(IAchievementDefinition achievement)
        {
            ISteamAchievementData nativeData = achievement.GetNativeData<ISteamAchievementData>() ?? throw new InvalidOperationException($"{achievement.Name} did not have native achievement data.");
            // The lookup is by API name, so if two entries share a name, the first one's
            // ExistsOnSteam decides.
            if (!_metadatas[IndexOfAchievementData(nativeData.APIName)].ExistsOnSteam)
            {
                throw new InvalidOperationException($"{achievement.Name} was not configured on Steam.");
            }
            return nativeData;
        }

        /// <summary>
        /// Casts the ID to SteamNativeAchievementID, so any other NativeAchievementID type throws
        /// InvalidCastException. Returns null when no definition has that API name.
        /// </summary>
        protected override IAchievementDefinition ResolveNativeID(NativeAchievementID nativeID)
        {
            for (int i = 0; i < _metadatas.Length; i++)
            {
                if (_metadatas[i].NativeData?.APIName == ((SteamNativeAchievementID)nativeID).Value)
                {
                    return All[i];
                }
            }
            return null;
        }
    }
}
