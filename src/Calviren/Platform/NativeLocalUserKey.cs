namespace Calviren.Platform
{
    /// <summary>
    /// Names a native local user: the primary user, or the one with a given LocalUserID.
    /// </summary>
    public readonly struct NativeLocalUserKey
    {
        public static readonly NativeLocalUserKey PrimaryUser = default;

        /// <summary>
        /// Null for the primary user.
        /// </summary>
        public readonly LocalUserID? LocalID;

        public NativeLocalUserKey(LocalUserID localID)
        {
            LocalID = localID;
        }

        public static implicit operator NativeLocalUserKey(LocalUserID localID) => new NativeLocalUserKey(localID);
    }
}
