using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace Calviren.Platform
{
    /// <summary>
    /// The platform's social side: the signed-in user, activity, friends, names and overlays.
    /// </summary>
    public interface ISocialManager
    {
        event SocialUserEventHandler OnUserEvent;

        /// <summary>
        /// The user signed in to the social side; null while nobody is.
        /// </summary>
        ILocalUser SignedInUser { get; }

        UniTask SignInPrimary(bool allowUI, CancellationToken cancellationToken = default);

        UniTask SignOut(CancellationToken cancellationToken = default);

        bool SupportsFeature(SocialManagerFeature feature);

        UniTask SetActivity(IActivityDefinition activity, DynamicActivityData dynamicData, CancellationToken cancellationToken = default);

        UniTask StopCurrentActivity(ActivityResult result, CancellationToken cancellationToken = default);

        UniTask GetFriendList(List<NativeUserID> results, CancellationToken cancellationToken = default);

        UniTask GetBlockList(List<NativeUserID> results, CancellationToken cancellationToken = default);

        UniTask<string> GetName(NativeUserID nativeUserID, CancellationToken cancellationToken = default);

        UniTask ViewProfile(NativeUserID nativeUserID, CancellationToken cancellationToken = default);

        UniTask InviteFriendsWithOverlay(string connectString, CancellationToken cancellationToken = default);
    }
}
