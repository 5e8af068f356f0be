namespace Calviren.Platform.Steam
{
    /// <summary>
    /// Marks an activity definition as set up for Steam's rich presence.
    /// </summary>
    public interface ISteamActivityData
    {
    }
}
