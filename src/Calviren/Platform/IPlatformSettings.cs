namespace Calviren.Platform
{
    /// <summary>
    /// The game's settings for its platform layer. Nothing in it is read by the Steam binding.
    /// </summary>
    public interface IPlatformSettings
    {
    }
}
