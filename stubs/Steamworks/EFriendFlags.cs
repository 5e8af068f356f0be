// Stand-in for Steamworks.NET's EFriendFlags: a user's relationship to the logged-on user.
namespace Steamworks
{
    [System.Flags]
    public enum EFriendFlags
    {
        k_EFriendFlagNone = 0,
        k_EFriendFlagBlocked = 0x0001,
        k_EFriendFlagImmediate = 0x0004
    }
}
