/*
 * Lets callers name an achievement by the game's definition or by a platform ID.
 * AchievementManagerBase.GetAchievement resolves either form.
 */
namespace Calviren.Platform
{
    /// <summary>
    /// Names an achievement by its definition or by its platform's ID.
    /// </summary>
    public readonly struct AchievementKey
    {
        public readonly IAchievementDefinition Definition;
        public readonly NativeAchievementID NativeID;

        public AchievementKey(IAchievementDefinition definition)
        {
            Definition = definition;
            NativeID = null;
        }

        public AchievementKey(NativeAchievementID nativeID)
        {
            Definition = null;
            NativeID = nativeID;
        }

        /// <summary>
        /// Lets a NativeAchievementID stand wherever a key is expected.
        /// </summary>
        public static implicit operator AchievementKey(NativeAchievementID nativeID) => new AchievementKey(nativeID);
    }
}
