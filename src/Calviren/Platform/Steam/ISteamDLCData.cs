namespace Calviren.Platform.Steam
{
    /// <summary>
    /// A DLC's Steam data, found on its definition as native data.
    /// </summary>
    public interface ISteamDLCData
    {
        /// <summary>
        /// The DLC's Steam app ID.
        /// </summary>
        uint Identifier { get; }
    }
}
