namespace Calviren.Platform.Steam
{
    /// <summary>
    /// The game's Steam settings.
    /// </summary>
    public interface ISteamPlatformSettings
    {
        /// <summary>
        /// The game's own Steam app ID.
        /// </summary>
        uint AppID { get; }
    }
}
