/*
 * The handler type of ISocialManager.OnUserEvent: the manager and what happened.
 */
namespace Calviren.Platform
{
    public delegate void SocialUserEventHandler(ISocialManager sender, SocialUserEventType eventType);
}
