namespace Calviren.Platform
{
    /// <summary>
    /// A local user signed in to the platform's own account.
    /// </summary>
    public interface INativeLocalUser : ILocalUser
    {
        NativeUserID NativeID { get; }

        bool HasNetworkToken { get; }
    }
}
