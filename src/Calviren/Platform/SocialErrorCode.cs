/*
 * Social-side error codes that PlatformError wraps; only NotLoggedIn exists.
 */
namespace Calviren.Platform
{
    public enum SocialErrorCode
    {
        NotLoggedIn
    }
}
