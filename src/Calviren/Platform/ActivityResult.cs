/*
 * The outcome passed to StopCurrentActivity; Close is its only value.
 */
namespace Calviren.Platform
{
    public enum ActivityResult
    {
        Close
    }
}
