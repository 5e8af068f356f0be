using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace Calviren.Platform
{
    /// <summary>
    /// Keeps the achievement state of each native local user, as the platform last reported or
    /// was told it. Platforms fill the cache and write their changes through to the platform.
    /// </summary>
    public abstract class AchievementManagerBase : IDisposable
    {
        private readonly PlatformManagerBase _platformManager;
        /// <summary>
        /// Keyed by the LocalUserID that the user key resolves to, so the primary user's key and its
        /// own LocalUserID meet one entry.
        /// </summary>
        private readonly Dictionary<(LocalUserID, IAchievementDefinition), (int Progress, bool Completed)> _states = new Dictionary<(LocalUserID, IAchievementDefinition), (int, bool)>();

        public IReadOnlyList<IAchievementDefinition> All { get; }

        protected AchievementManagerBase(PlatformManagerBase platformManager, IReadOnlyList<IAchievementDefinition> achievementDefinitions)
        {
            _platformManager = platformManager ?? throw new ArgumentNullException(nameof(platformManager));
            All = achievementDefinitions ?? throw new ArgumentNullException(nameof(achievementDefinitions));
        }

        public virtual UniTask Initialize(CancellationToken cancellationToken = default) => UniTask.CompletedTask;

        /// <summary>
        /// Forgets every cached state.
        /// </summary>
        public virtual void Dispose() => _states.Clear();

        /// <summary>
        /// The cached progress; 0 when nothing is cached.
        /// </summary>
        public virtual int GetProgress(in AchievementKey achievement, in NativeLocalUserKey userKey) => GetCachedState(achievement, userKey).Progress;

        /// <summary>
        /// The cached completion; false when nothing is cached.
        /// </summary>
        public virtual bool IsCompleted(in AchievementKey achievement, in NativeLocalUserKey userKey) => GetCachedState(achievement, userKey).Completed;

        public abstract UniTask SetProgress(AchievementKey achievement, NativeLocalUserKey forUser, int progress, CancellationToken cancellationToken = default);

        public abstract UniTask Complete(AchievementKey achievement, NativeLocalUserKey forUser, CancellationToken cancellationToken = default);

        /// <summary>
        /// The definition the key names: one of All, or the one its native ID resolves to.
        /// </summary>
        protected IAchievementDefinition GetAchievement(AchievementKey achievement)
        {
            var definition = achievement.Definition ?? (achievement.NativeID != null ? ResolveNativeID(achievement.NativeID) : null);
            if (definition == null || !All.Contains(definition))
                throw new ArgumentException($"No achievement definition of this manager matches {achievement.Definition?.Name ?? achievement.NativeID?.ToString()}.", nameof(achievement));
            return definition;
        }

        protected void SetCachedState(IAchievementDefinition achievement, in NativeLocalUserKey userKey, AchievementState state)
        {
            var key = (LocalIDOf(userKey), achievement);
            _states.TryGetValue(key, out var cached);
            _states[key] = (state.Progress ?? cached.Progress, state.Completed ?? cached.Completed);
        }

        protected abstract IAchievementDefinition ResolveNativeID(NativeAchievementID nativeID);

        private (int Progress, bool Completed) GetCachedState(in AchievementKey achievement, in NativeLocalUserKey userKey)
        {
            _states.TryGetValue((LocalIDOf(userKey), GetAchievement(achievement)), out var cached);
            return cached;
        }

        private LocalUserID LocalIDOf(NativeLocalUserKey userKey) => _platformManager.GetNativeLocalUser(ref userKey).LocalID;
    }
}
