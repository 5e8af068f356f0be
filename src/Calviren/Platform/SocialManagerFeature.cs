/*
 * Features asked of ISocialManager.SupportsFeature, one for each optional social service.
 */
namespace Calviren.Platform
{
    public enum SocialManagerFeature
    {
        Activity,
        Friends,
        BlockList,
        UserActivitySupport,
        Profiles,
        GameInvitesWithOverlay
    }
}
