namespace Calviren.Platform
{
    public abstract class NativeLocalUser : INativeLocalUser
    {
        public LocalUserID LocalID { get; }

        public NativeUserID NativeID { get; }

        public string Name { get; protected set; }

        /// <summary>
        /// The primary user is the one the platform started the game for.
        /// </summary>
        public bool IsPrimary { get; }

        public abstract bool HasNetworkToken { get; }

        protected NativeLocalUser(LocalUserID localID, NativeUserID nativeID, bool isPrimary)
        {
            LocalID = localID;
            NativeID = nativeID;
            IsPrimary = isPrimary;
        }
    }
}
