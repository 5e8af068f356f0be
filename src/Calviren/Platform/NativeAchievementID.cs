/*
 * A platform's achievement ID, compared by value, as AchievementKey carries it.
 */
namespace Calviren.Platform
{
    public abstract record NativeAchievementID : NativeID;
}
