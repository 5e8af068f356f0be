namespace Calviren.Platform
{
    /// <summary>
    /// A local user with no platform account, as PlatformManagerBase.CreateNewLocalUser makes it.
    /// </summary>
    public class LocalUser : ILocalUser
    {
        public LocalUserID LocalID { get; }

        public string Name { get; }

        public LocalUser(LocalUserID localID)
        {
            LocalID = localID;
        }
    }
}
