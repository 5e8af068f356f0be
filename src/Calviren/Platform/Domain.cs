/*
 * Tags log lines, directly or through PlatformLogger's DomainScope; Platform is its only value.
 */
namespace Calviren.Platform
{
    public enum Domain
    {
        Platform
    }
}
