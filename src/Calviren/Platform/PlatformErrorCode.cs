/*
 * Platform-side error codes that PlatformError wraps; only FailedToRetrieveNetworkToken exists.
 */
namespace Calviren.Platform
{
    public enum PlatformErrorCode
    {
        FailedToRetrieveNetworkToken
    }
}
