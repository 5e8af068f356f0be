/*
 * Features asked of SupportsFeature; PlatformManagerBase answers false for each.
 */
namespace Calviren.Platform
{
    public enum PlatformFeature
    {
        VirtualKeyboard,
        AccountLink
    }
}
