using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace Calviren.Platform
{
    /// <summary>
    /// Base of each platform's binding: its local users, DLC definitions, network tokens and the
    /// platform services the game asks for. Initialize comes first, Dispose last.
    /// </summary>
    public abstract class PlatformManagerBase : IDisposable
    {
        private readonly IDLCDefinition[] _dlcDefinitions;
        private readonly List<ILocalUser> _users = new List<ILocalUser>();
        private int _lastLocalID;

        public abstract string PlatformName { get; }

        public abstract PlatformLanguage PlatformLanguage { get; }

        public abstract string[] LaunchArgs { get; }

        public bool Initialized { get; private set; }

        /// <summary>
        /// The registered primary user; null before one is registered.
        /// </summary>
        public NativeLocalUser PrimaryUser { get; private set; }

        protected PlatformManagerBase(IPlatformSettings settings, IDLCDefinition[] dlcDefinitions = null)
        {
            _dlcDefinitions = dlcDefinitions ?? Array.Empty<IDLCDefinition>();
        }

        public virtual UniTask Initialize(CancellationToken cancellationToken = default)
        {
            Initialized = true;
            return UniTask.CompletedTask;
        }

        /// <summary>
        /// Forgets the registered users, the primary user among them.
        /// </summary>
        public virtual void Dispose()
        {
            Initialized = false;
            _users.Clear();
            PrimaryUser = null;
        }

        public virtual bool SupportsFeature(PlatformFeature feature) => false;

        public abstract UniTask<ILocalUser> RequestPrimaryUser(CancellationToken cancellationToken = default);

        public abstract UniTask<ILocalUser> RequestUser(CancellationToken cancellationToken = default);

        /// <summary>
        /// The platform's user ID written in the text, or null when the text is none.
        /// </summary>
        public abstract NativeUserID TryParseNativeUserID(string stringValue);

        public abstract UniTask<bool> QueryDLCOwnership(DLCKey dlc, NativeLocalUserKey forUser, CancellationToken cancellationToken = default);

        public abstract UniTask<MaskProfanityResult> MaskProfanity(string originalString, MaskProfanityParameters parameters, CancellationToken cancellationToken = default);

        public abstract UniTask MaskProfanity(IEnumerable<string> originalStrings, MaskProfanityParameters parameters, List<MaskProfanityResult> results, CancellationToken cancellationToken = default);

        /// <summary>
        /// The text the user typed.
        /// </summary>
        public abstract UniTask<string> ShowVirtualKeyboard(VirtualKeyboardArgs arguments, CancellationToken cancellationToken = default);

        /// <summary>
        /// Fetches the platform's proofs of the user's identity into the user.
        /// </summary>
        public UniTask RequestNetworkToken(NativeLocalUserKey forUser, RequestNetworkTokenParams parameters, CancellationToken cancellationToken = default)
        {
            return RetrieveNetworkToken(GetNativeLocalUser(ref forUser), parameters, cancellationToken);
        }

        public void RevokeNetworkToken(NativeLocalUserKey forUser) => RevokeNetworkToken(GetNativeLocalUser(ref forUser));

        protected abstract UniTask RetrieveNetworkToken(INativeLocalUser user, RequestNetworkTokenParams parameters, CancellationToken cancellationToken = default);

        protected abstract void RevokeNetworkToken(INativeLocalUser user);

        protected abstract NativeDLCID GetNativeDLCID(IDLCDefinition dlc);

        /// <summary>
        /// A LocalUserID unique in this manager.
        /// </summary>
        protected LocalUserID GenerateLocalID(NativeUserID nativeID) => new LocalUserID(++_lastLocalID);

        protected void RegisterLocalUser(NativeLocalUser user)
        {
            _users.Add(user);
            if (user.IsPrimary)
                PrimaryUser = user;
        }

        /// <summary>
        /// A new registered local user with no platform account.
        /// </summary>
        protected ILocalUser CreateNewLocalUser()
        {
            var user = new LocalUser(GenerateLocalID(null));
            _users.Add(user);
            return user;
        }

        /// <summary>
        /// The registered native user the key names.
        /// </summary>
        /// <exception cref="InvalidOperationException">No such user is registered.</exception>
        protected internal NativeLocalUser GetNativeLocalUser(ref NativeLocalUserKey key)
        {
            var localID = key.LocalID;
            var user = localID == null ? PrimaryUser : _users.OfType<NativeLocalUser>().FirstOrDefault(u => u.LocalID.Equals(localID.Value));
            return user ?? throw new InvalidOperationException($"No native local user is registered for {localID?.ToString() ?? "the primary user"}.");
        }

        /// <summary>
        /// The definition the key names: given directly, or the one among this manager's
        /// definitions with the key's native ID.
        /// </summary>
        /// <exception cref="ArgumentException">No definition has the key's native ID.</exception>
        protected IDLCDefinition TryGetDLCDefinition(ref DLCKey dlc)
        {
            var nativeID = dlc.NativeID;
            return dlc.Definition
                ?? _dlcDefinitions.FirstOrDefault(definition => GetNativeDLCID(definition) == nativeID)
                ?? throw new ArgumentException($"No DLC definition has the ID {nativeID}.", nameof(dlc));
        }
    }
}
