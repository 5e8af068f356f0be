namespace Calviren.Platform
{
    /// <summary>
    /// A user playing on this device, with or without a platform account.
    /// </summary>
    public interface ILocalUser
    {
        LocalUserID LocalID { get; }

        string Name { get; }
    }
}
