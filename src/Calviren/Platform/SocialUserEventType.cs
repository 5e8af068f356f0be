/*
 * Sign-in changes that ISocialManager reports through OnUserEvent, before and after logout.
 */
namespace Calviren.Platform
{
    public enum SocialUserEventType
    {
        LoggedIn,
        WillLogOut,
        LoggedOut
    }
}
