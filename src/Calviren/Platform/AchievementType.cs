/*
 * Marks an achievement as a plain unlock or as progress kept in a stat.
 */
namespace Calviren.Platform
{
    public enum AchievementType
    {
        Unlock,
        Progress
    }
}
