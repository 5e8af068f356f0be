namespace Calviren.Platform.Steam
{
    /// <summary>
    /// An achievement's Steam data, found on its definition as native data.
    /// </summary>
    public interface ISteamAchievementData
    {
        string APIName { get; }

        /// <summary>
        /// The int stat that holds a Progress achievement's progress.
        /// </summary>
        string ProgressStatName { get; }
    }
}
