namespace Calviren.Platform
{
    /// <summary>
    /// Raised when the player accepts an invite; the connect string is the one the inviter set.
    /// </summary>
    public delegate void GameInviteHandler(PlatformManagerBase sender, string connectString);
}
