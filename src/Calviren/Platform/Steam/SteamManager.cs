/*
 * Connects the game to Steam through Steamworks.NET and implements the platform and social
 * interfaces on top of it. Initialize checks the native binaries, starts Steam, caches account and
 * client facts, and starts Tick, a per-frame loop that pumps SteamAPI.RunCallbacks until Dispose
 * cancels it. Every Steam callback and call result handled here is delivered by that loop. These
 * include persona names, server connection changes, gamepad keyboard dismissal and ticket
 * responses. Most user-facing methods require RequestPrimaryUser to have registered the primary
 * user first. Social sign-in is a local flag layered over the Steam logon state.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using AOT;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using Steamworks;
using UnityEngine;
using UnityEngine.Scripting;

namespace Calviren.Platform.Steam
{
	public class SteamManager : PlatformManagerBase, ISocialManager
	{
		public event SocialUserEventHandler OnSocialUserEvent;

		public event GameInviteHandler OnGameInviteAccepted;

		public override string PlatformName => "Steam";

		public override PlatformLanguage PlatformLanguage => _platformLanguage;

		/// <summary>
		/// Hides the base property with a cast, so it assumes every primary user registered by this
		/// manager is a SteamUser, as RequestPrimaryUser creates.
		/// </summary>
		public new SteamUser PrimaryUser => (SteamUser) base.PrimaryUser;

		/// <summary>
		/// Holds the entire Steam launch command line as one element, or an empty array when Steam
		/// reports none; it is not split into separate arguments.
		/// </summary>
		public override string[] LaunchArgs
		{
			get
			{
				if (!Initialized)
					throw new InvalidOperationException("Platform not initialized yet.");
				return _launchArgs;
			}
		}
		
		public CGameID GameID { get; private set; }

		public string BetaBranchName { get; private set; }

		public bool IsRunningOnSteamDeck { get; private set; }

		/// <summary>
		/// Captured once in Initialize and not refreshed, so SupportsFeature and
		/// ShowVirtualKeyboard see the Big Picture state from startup.
		/// </summary>
		public bool IsSteamInBigPictureMode { get; private set; }

		private readonly ISteamPlatformSettings _nativeSettings;

		private string[] _launchArgs;

		[MonoPInvokeCallback(typeof(SteamAPIWarningMessageHook_t))]
		private static void SteamAPIDebugTextHook(int nSeverity, StringBuilder pchDebugText)
		{
			if (nSeverity >= 1)
			{
				SteamLogger.LogError(pchDebugText.ToString());
			}
			else
			{
				SteamLogger.LogInfo(pchDebugText.ToString());
			}
		}

		/// <summary>
		/// Keeps a reference to the delegate handed to native code so it stays alive for as long as
		/// Steam may call it.
		/// </summary>
		private SteamAPIWarningMessageHook_t _warningMessageHook;
		/// <summary>
		/// Created in Initialize; cancelling it in Dispose ends the Tick loop. RefreshLoggedOn also
		/// passes its token to SignOut.
		/// </summary>
		private CancellationTokenSource _ctsOnDispose;
		private Callback<GameRichPresenceJoinRequested_t> _gameRichPresenceJoinRequestedCallback;
		private Callback<SteamServersConnected_t> _steamServersConnectedCallback;
		private Callback<SteamServersDisconnected_t> _steamServersDisconnectedCallback;
		private Callback<GamepadTextInputDismissed_t> _gamepadTextInputDismissedCallback;
		private Callback<GetTicketForWebApiResponse_t> _onTicketForWebApiCallback;
		private Callback<PersonaStateChange_t> _personaStateChangeCallback;
		/// <summary>
		/// Filled by OnPersonaStateChange and read by GetName; entries are never removed, so a name
		/// stays until it is overwritten by a later change.
		/// </summary>
		private readonly Dictionary<SteamUserID, string> _userIDToName = new Dictionary<SteamUserID, string>();
		
		public SteamManager(IPlatformSettings settings, ISteamPlatformSettings nativeSettings, IDLCDefinition[] dlcDefinitions = null) : base(settings, dlcDefinitions)
		{
			// Settings are mandatory because Initialize reads the app ID from them.
			_nativeSettings = nativeSettings ?? throw new ArgumentNullException(nameof(nativeSettings));
		}

		public override UniTask Initialize(CancellationToken cancellationToken = default)
		{
			// The binary checks run before any Steam call so that a mismatched native library
			// fails with a clear exception instead of later undefined behaviour.
			if (!Packsize.Test())
			{
				throw new SteamNativeException("Packsize Test returned false, the wrong version of Steamworks.NET is being run in this platform.");
			}
			if (!DllCheck.Test())
			{
				throw new SteamNativeException("DllCheck Test returned false, One or more of the Steamworks binaries seems to be the wrong version.");
			}
			try
			{
				// When Steam asks to relaunch the game through the client, the quit is only
				// requested, so the exception is what stops the rest of initialization from
				// running.
				if (SteamAPI.RestartAppIfNecessary(new AppId_t(_nativeSettings.AppID)))
				{
					UnityEngine.Application.Quit();
					throw new SteamNativeException("Restarting game");
				}
			}
			catch (DllNotFoundException e)
			{
				SteamLogger.LogError("Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" + e);
				// A missing native library is logged, a quit is requested, and the original
				// exception is rethrown to the caller.
				UnityEngine.Application.Quit();
				throw;
			}
			if (!SteamAPI.Init())
			{
				throw new SteamNativeException("SteamAPI_Init() failed. Refer to Valve's documentation or the comment above this line for more information.");
			}
			GameID = new CGameID(SteamUtils.GetAppID());
			SteamLogger.LogVerbose($"Got App ID: {GameID.AppID()}");
			// 128 is the buffer size for the branch name; a null result is stored as an empty
			// string so BetaBranchName is never null.
			SteamApps.GetCurrentBetaName(out string betaName, 128);
			BetaBranchName = betaName ?? string.Empty;
			SteamLogger.LogVerbose("Got branch name: " + BetaBranchName);
			IsRunningOnSteamDeck = SteamUtils.IsSteamRunningOnSteamDeck();
			SteamLogger.LogVerbose($"Running on Steam Deck: {IsRunningOnSteamDeck}");
			IsSteamInBigPictureMode = SteamUtils.IsSteamInBigPictureMode();
			SteamLogger.LogVerbose($"In big picture mode: {IsSteamInBigPictureMode}");
			// 260 is the buffer size for the launch command line.
			SteamApps.GetLaunchCommandLine(out string cmdline, 260);
			_launchArgs = string.IsNullOrEmpty(cmdline) ? Array.Empty<string>() : new []{cmdline};
			var langStr = SteamApps.GetCurrentGameLanguage();
			SteamLogger.LogVerbose($"Got current game language \"{langStr}\"");
			// An empty language code maps to Unknown; any other code is translated by
			// SteamUtility.
			_platformLanguage = string.IsNullOrEmpty(langStr) ? PlatformLanguage.Unknown : SteamUtility.SteamAPICodeToPlatformLanguage(langStr);
			// Failure here only logs a warning and does not stop initialization.
			if (!SteamUtils.InitFilterText(0U))
			{
				SteamLogger.LogWarn("Text filtering init failed, text will be unaffected.");
			}
			_warningMessageHook = SteamAPIDebugTextHook;
			SteamClient.SetWarningMessageHook(_warningMessageHook);
			// Must exist before Tick starts, because the loop condition reads it.
			_ctsOnDispose = new CancellationTokenSource();

			// Fire-and-forget: the loop runs until disposal, and the callbacks created below
			// depend on it to be delivered.
			Tick().Forget();

			_gameRichPresenceJoinRequestedCallback = Callback<GameRichPresenceJoinRequested_t>.Create(OnGameRichPresenceJoinRequested);
			_steamServersConnectedCallback = Callback<SteamServersConnected_t>.Create(OnSteamServersConnected);
			_steamServersDisconnectedCallback = Callback<SteamServersDisconnected_t>.Create(OnSteamServersDisconnected);
			_gamepadTextInputDismissedCallback = Callback<GamepadTextInputDismissed_t>.Create(OnGamepadTextInputDismissed);
			_personaStateChangeCallback = Callback<PersonaStateChange_t>.Create(OnPersonaStateChange);
			
			// The base initialization runs last, after the Steam state above is ready.
			return base.Initialize(cancellationToken);
		}

		private void OnPersonaStateChange(PersonaStateChange_t param)
		{
			SteamLogger.LogVerbose($"Received persona state change for {param.m_ulSteamID}: {param.m_nChangeFlags}");
			// Only name changes update the cache, and they refresh the name from SteamFriends
			// rather than from the event data. A GetName call waiting on this user completes once
			// the entry appears.
			if (param.m_nChangeFlags.HasFlag(EPersonaChange.k_EPersonaChangeName))
			{
				_userIDToName[SteamUserID.Cache.Get(param.m_ulSteamID)] = SteamFriends.GetFriendPersonaName(new CSteamID(param.m_ulSteamID));
			}
		}

		public override void Dispose()
		{
			// Returns immediately when not initialized, so callback fields that were never created
			// are not touched.
			if (!Initialized)
				return;
			_launchArgs = null;
			_gameRichPresenceJoinRequestedCallback.Unregister();
			_steamServersConnectedCallback.Unregister();
			_steamServersDisconnectedCallback.Unregister();
			_gamepadTextInputDismissedCallback.Unregister();
			_personaStateChangeCallback.Unregister();
			UnregisterAuthTicketForWebAPICallback();
			// The loop is cancelled before SteamAPI.Shutdown, so Tick stops calling RunCallbacks
			// once shutdown has run.
			_ctsOnDispose?.Cancel();
			SteamAPI.Shutdown();
			base.Dispose();
		}

		private async UniTask Tick()
		{
			// Checks the token once per frame, so after Dispose the loop makes no further
			// RunCallbacks calls.
			while (_ctsOnDispose is { IsCancellationRequested: false })
			{
				SteamAPI.RunCallbacks();
				await UniTask.Yield();
			}
		}

		public override UniTask<ILocalUser> RequestPrimaryUser(CancellationToken cancellationToken = default)
		{
			// Repeated calls return the same user; only the first call reads the Steam ID, persona
			// name and logon state and registers a new user.
			if (PrimaryUser != null)
				return UniTask.FromResult<ILocalUser>(PrimaryUser);
			var nativeUserID = new SteamUserID(Steamworks.SteamUser.GetSteamID().m_SteamID);
			var localUserID = GenerateLocalID(nativeUserID);
			var name = SteamFriends.GetPersonaName();
			var loggedOn = Steamworks.SteamUser.BLoggedOn();
			var newUser = new SteamUser(localUserID, nativeUserID, name, loggedOn);
			RegisterLocalUser(newUser);
			return UniTask.FromResult<ILocalUser>(newUser);
		}

		/// <summary>
		/// Requests an encrypted app ticket with no extra data, waits for the call result, then
		/// copies the ticket into a 1024-byte buffer. The buffer is trimmed to the reported size,
		/// for example 240 bytes gives a 240-byte array.
		/// </summary>
		private async UniTask<byte[]> GetEncryptedAppTicket(CancellationToken cancellationToken)
		{
			var apiCall = Steamworks.SteamUser.RequestEncryptedAppTicket(null, 0);
			// An invalid call handle means the request was not issued, so no response will ever
			// arrive.
			if (apiCall == SteamAPICall_t.Invalid)
				throw new SteamNativeException("RequestEncryptedAppTicket");
			var callResult = await WaitForResponse<EncryptedAppTicketResponse_t>(apiCall, cancellationToken);
			// Throws a SteamNativeException when the response result is not OK.
			SteamInternalUtility.ThrowIfNotOK("EncryptedAppTicketResponse_t", callResult.m_eResult);
			var ticketData = new byte[1024];
			if (!Steamworks.SteamUser.GetEncryptedAppTicket(ticketData, ticketData.Length, out var encryptedTicketSize))
				throw new SteamNativeException("GetEncryptedAppTicket: Ticket not available or buffer too small.");
			Array.Resize(ref ticketData, (int)encryptedTicketSize);
			return ticketData;
		}

		/// <summary>
		/// Registers the response callback before requesting the ticket so the answer cannot be
		/// missed. It then waits until Tick delivers a response and returns the ticket bytes
		/// trimmed to their real length, together with the handle needed later to cancel it.
		/// </summary>
		private async UniTask<(byte[], HAuthTicket)> GetAuthTicketForWebAPI([NotNull] string identifier, CancellationToken cancellationToken)
		{
			GetTicketForWebApiResponse_t? resultResponse = null;
			// Stored in a field rather than a local so Dispose can unregister it if a request is
			// still pending.
			_onTicketForWebApiCallback = Callback<GetTicketForWebApiResponse_t>.Create(response => resultResponse = response);
			try
			{
				var result = Steamworks.SteamUser.GetAuthTicketForWebApi(identifier);
				if (result == HAuthTicket.Invalid)
				{
					throw new SteamNativeException("Failed to GetAuthTicketForWebAPI. Ticket handle returned to be invalid.");
				}
				// Completes on whichever response arrives first; it does not compare the
				// response's handle with the one returned above.
				await UniTask.WaitUntil(() => resultResponse.HasValue, cancellationToken: cancellationToken);
				SteamInternalUtility.ThrowIfNotOK(
					"Failed to GetAuthTicketForWebAPI. Result other than success was returned.",
					resultResponse.Value.m_eResult);
			}
			finally
			{
				// Runs on success, failure and cancellation, so the callback never outlives one
				// request.
				UnregisterAuthTicketForWebAPICallback();
			}
			var ticket = resultResponse.Value.m_rgubTicket;
			// m_rgubTicket is a fixed-size buffer; m_cubTicket is the number of bytes actually
			// used.
			Array.Resize(ref ticket, resultResponse.Value.m_cubTicket);
			return (ticket, resultResponse.Value.m_hAuthTicket);
		}

		private void UnregisterAuthTicketForWebAPICallback()
		{
			_onTicketForWebApiCallback?.Unregister();
			_onTicketForWebApiCallback = null;
		}

		/// <summary>
		/// Turns a Steam call handle into an awaitable. A CallResult records the payload and the IO
		/// failure flag, and the method polls each frame until a payload arrives. It throws when
		/// the IO failure flag is set and otherwise returns the payload.
		/// </summary>
		private async UniTask<T> WaitForResponse<T>(SteamAPICall_t call, CancellationToken cancellationToken) where T : struct
		{
			T? result = null;
			bool failed = false;
			// Disposing the CallResult at the end of the method releases its registration whether
			// the wait succeeds, fails or is cancelled.
			using var callResult = new CallResult<T>((param, bIOFailure) =>
			{
				result = param;
				failed = bIOFailure;
			});
			try
			{
				callResult.Set(call);
				await UniTask.WaitUntil(() => result.HasValue, cancellationToken: cancellationToken);
			}
			catch (OperationCanceledException)
			{
				// On cancellation the pending call result is cancelled before the exception is
				// rethrown.
				callResult.Cancel();
				throw;
			}
			if (failed)
			{
				throw new SteamNativeException($"Call to {typeof(T).Name} failed.");
			}
			return result.Value;
		}

		public override UniTask<ILocalUser> RequestUser(CancellationToken cancellationToken = default)
		{
			// Every call creates a new local user; unlike RequestPrimaryUser, nothing is reused.
			return UniTask.FromResult<ILocalUser>(CreateNewLocalUser());
		}

		/// <summary>
		/// Fetches each missing ticket once and stores it on the user, so later calls skip work
		/// already done. Steam errors are wrapped as FailedToRetrieveNetworkToken, while
		/// cancellation and other exceptions pass through unchanged.
		/// </summary>
		protected override async UniTask RetrieveNetworkToken(INativeLocalUser user, RequestNetworkTokenParams parameters, CancellationToken cancellationToken = default)
		{
			var steamUser = (SteamUser) user;
			try
			{
				if (steamUser.EncryptedAppTicket == null)
				{
					var eat = await GetEncryptedAppTicket(cancellationToken);
					steamUser.EncryptedAppTicket = eat;
				}
				if (steamUser.SessionTicket == null)
				{
					// Without an identifier the method logs and returns; any encrypted ticket
					// fetched above stays stored, but SessionTicket remains null.
					if (string.IsNullOrEmpty(parameters.AuthTicketIdentifier))
					{
						SteamLogger.LogWarn("Cannot run GetAuthTicketForWebAPI. AuthTicketIdentifier is null or empty!");
						return;
					}
					var (webTicket, handle) = await GetAuthTicketForWebAPI(parameters.AuthTicketIdentifier, cancellationToken);
					steamUser.SessionTicket = webTicket;
					steamUser.SessionTicketHandle = handle;
				}
			}
			catch (SteamNativeException e)
			{
				throw new PlatformErrorException(new PlatformError(PlatformErrorCode.FailedToRetrieveNetworkToken), e);
			}
		}

		protected override void RevokeNetworkToken(INativeLocalUser user)
		{
			var steamUser = (SteamUser) user;
			// Only a user holding a session ticket is affected. The handle is cancelled with Steam
			// and reset to Invalid so a later retrieve starts fresh.
			if (steamUser.SessionTicket != null)
			{
				steamUser.SessionTicket = null;
				Steamworks.SteamUser.CancelAuthTicket(steamUser.SessionTicketHandle);
				steamUser.SessionTicketHandle = HAuthTicket.Invalid;
			}
		}

		public override NativeUserID TryParseNativeUserID(string stringValue)
		{
			// Accepts only unsigned 64-bit decimal text: "123" returns the cached SteamUserID for
			// 123, while "abc" or "-1" returns null.
			if (ulong.TryParse(stringValue, out var nativeValue))
			{
				return SteamUserID.Cache.Get(nativeValue);
			}
			return null;
		}

		protected override NativeDLCID GetNativeDLCID(IDLCDefinition dlc)
		{
			// A DLC without Steam native data maps to the ID for AppId_t.Invalid rather than
			// throwing.
			return SteamNativeDLCID.Cache.Get(new AppId_t(dlc.GetNativeData<ISteamDLCData>()?.Identifier ?? AppId_t.Invalid.m_AppId));
		}

		public override UniTask<bool> QueryDLCOwnership(DLCKey dlc, NativeLocalUserKey forUser,
			CancellationToken cancellationToken = default)
		{
			// The user key is resolved, but ownership below is asked of the running Steam account,
			// not of that user.
			GetNativeLocalUser(ref forUser);
			var ownershipResult = false;
			// A DLC without Steam native data is reported as not owned.
			var nativeData = TryGetDLCDefinition(ref dlc).GetNativeData<ISteamDLCData>();
			if (nativeData != null)
			{
				ownershipResult = SteamApps.BIsSubscribedApp(new AppId_t(nativeData.Identifier));
			}
			return UniTask.FromResult(ownershipResult);
		}

		public override bool SupportsFeature(PlatformFeature feature)
		{
			switch (feature)
			{
				case PlatformFeature.VirtualKeyboard:
					// The virtual keyboard is offered only in Big Picture mode, which matches the
					// check in ShowVirtualKeyboard.
					return IsSteamInBigPictureMode;
				case PlatformFeature.AccountLink:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Filters the strings one at a time in input order and appends the results, so an existing
		/// results list is extended, not cleared.
		/// </summary>
		public override async UniTask MaskProfanity(IEnumerable<string> originalStrings,
			MaskProfanityParameters parameters,
			List<MaskProfanityResult> results, CancellationToken cancellationToken = default)
		{
			if (originalStrings == null) throw new ArgumentNullException(nameof(originalStrings));
			if (results == null) throw new ArgumentNullException(nameof(results));
			foreach (var originalString in originalStrings)
			{
				// A null element throws after the results for earlier elements have already been
				// added.
				if (originalString == null)
					throw new ArgumentNullException(nameof(originalStrings));
				results.Add(await MaskProfanity(originalString, parameters, cancellationToken));
			}
		}

		public override UniTask<MaskProfanityResult> MaskProfanity(string originalString,
			MaskProfanityParameters parameters,
			CancellationToken cancellationToken = default)
		{
			// Null, empty or whitespace input is returned unchanged without calling Steam.
			if (string.IsNullOrWhiteSpace(originalString))
			{
				return UniTask.FromResult(new MaskProfanityResult
				{
					OriginalString = originalString, ResultString = originalString
				});
			}
			var context = parameters.ProfanityContext switch
			{
				ProfanityContext.GeneralChat => ETextFilteringContext.k_ETextFilteringContextUnknown,
				ProfanityContext.Name => ETextFilteringContext.k_ETextFilteringContextGameContent,
				ProfanityContext.ChatRoomName => ETextFilteringContext.k_ETextFilteringContextChat,
				ProfanityContext.Login => ETextFilteringContext.k_ETextFilteringContextName,
				_ => ETextFilteringContext.k_ETextFilteringContextUnknown
			};
			// The source user is passed to Steam only when it is a valid SteamUserID; otherwise
			// CSteamID.Nil is used.
			var sourceSteamUser = parameters.SourceUserID as SteamUserID;
			SteamUtils.FilterText(
				context,
				sourceSteamUser != null && sourceSteamUser.Valid ? new CSteamID(sourceSteamUser.Value) : CSteamID.Nil,
				originalString,
				out var filteredTextString,
				(uint) (Encoding.UTF8.GetByteCount(originalString) + 1));
			return UniTask.FromResult(new MaskProfanityResult
			{
				OriginalString = originalString, ResultString = filteredTextString
			});
		}

		private void OnGameRichPresenceJoinRequested(GameRichPresenceJoinRequested_t param)
		{
			// Forwards the connect string from the join request to subscribers as an accepted
			// invite.
			OnGameInviteAccepted?.Invoke(this, param.m_rgchConnect);
		}

		private void OnSteamServersDisconnected(SteamServersDisconnected_t param)
		{
			SteamLogger.LogWarn($"Lost connection to servers, reason: {param.m_eResult}");
			// Both connection callbacks re-read the logon state rather than trusting which event
			// fired.
			RefreshLoggedOn();
		}

		private void OnSteamServersConnected(SteamServersConnected_t param)
		{
			RefreshLoggedOn();
		}

		/// <summary>
		/// Updates the primary user's LoggedOn flag from Steam. Losing logon while socially signed
		/// in triggers SignOut, which raises WillLogOut and LoggedOut; the returned task is not
		/// awaited, and SignOut completes synchronously.
		/// </summary>
		private void RefreshLoggedOn()
		{
			if (PrimaryUser == null)
				return;
			PrimaryUser.LoggedOn = Steamworks.SteamUser.BLoggedOn();
			if (!PrimaryUser.LoggedOn && _signedInSocial)
			{
				((ISocialManager) this).SignOut(_ctsOnDispose.Token);
			}
		}

		public void SetRichPresenceForPrimary([NotNull] string key, [NotNull] string status)
		{
			ValidatePrimaryUserExistsOrThrow();
			// A false return from Steam becomes a SteamNativeException that names the key and
			// value.
			if (!SteamFriends.SetRichPresence(key, status))
			{
				throw new SteamNativeException($"Could not set rich presence {key} = {status}");
			}
		}

		/// <summary>
		/// Appends one entry per clan of the current account to the caller's list without clearing
		/// it first.
		/// </summary>
		public void GetClanMembershipsForPrimary([NotNull] List<SteamClanInformation> clanInformationList)
		{
			ValidatePrimaryUserExistsOrThrow();
			var clanCount = SteamFriends.GetClanCount();
			for (int i = 0; i < clanCount; i++)
			{
				var steamIDClan = SteamFriends.GetClanByIndex(i);
				clanInformationList.Add(new SteamClanInformation(steamIDClan.m_SteamID, SteamFriends.GetClanName(steamIDClan)));
			}
		}

		public bool IsPrimaryUserInSource(ulong steamIDSource)
		{
			ValidatePrimaryUserExistsOrThrow();
			// Checks the primary user's ID against the given source ID.
			return SteamFriends.IsUserInSource(new CSteamID(PrimaryUser.NativeID.Value), new CSteamID(steamIDSource));
		}

		public void ActivateGameOverlayToWebPage([NotNull] string url)
		{
			SteamFriends.ActivateGameOverlayToWebPage(url);
		}

		private void ValidatePrimaryUserExistsOrThrow()
		{
			if (PrimaryUser == null)
			{
				throw new InvalidOperationException("Primary user not set up (did you forget to call RequestPrimaryUser?)");
			}
		}

		/// <summary>
		/// Resets the shared keyboard state, opens the gamepad text dialog, and then polls each
		/// frame until OnGamepadTextInputDismissed marks it done. The state is one field, so each
		/// call starts from a clean state.
		/// </summary>
		public override async UniTask<string> ShowVirtualKeyboard(VirtualKeyboardArgs arguments, CancellationToken cancellationToken = default)
		{
			_virtualKeyboardState = default;
			if (IsSteamInBigPictureMode)
			{
				if (!SteamUtils.ShowGamepadTextInput(
					arguments.Type == VirtualKeyboardType.Password
						? EGamepadTextInputMode.k_EGamepadTextInputModePassword
						: EGamepadTextInputMode.k_EGamepadTextInputModeNormal,
					arguments.Multiline
						? EGamepadTextInputLineMode.k_EGamepadTextInputLineModeMultipleLines
						: EGamepadTextInputLineMode.k_EGamepadTextInputLineModeSingleLine,
					arguments.Title,
					(ushort) Mathf.Min(255, arguments.MaxLength == 0 ? 255 : arguments.MaxLength),
					arguments.Text ?? ""))
				{
					// If the dialog could not be shown, the caller's original text is returned.
					return arguments.Text;
				}
			}
			else
			{
				// Outside Big Picture mode the keyboard is unsupported, consistent with
				// SupportsFeature.
				throw new NotSupportedException();
			}
			while (!_virtualKeyboardState.Done)
				await UniTask.Yield(cancellationToken);
			// A dismissed, unsubmitted dialog leaves Result null, so the original text is
			// returned.
			return _virtualKeyboardState.Result ?? arguments.Text;
		}

		private void OnGamepadTextInputDismissed(GamepadTextInputDismissed_t result)
		{
			// Done is set before the submitted check so a cancelled dialog still ends the wait.
			_virtualKeyboardState.Done = true;
			if (!result.m_bSubmitted)
				return;
			// Reads the entered text with a buffer of the length Steam reports.
			var length = SteamUtils.GetEnteredGamepadTextLength();
			SteamUtils.GetEnteredGamepadTextInput(out var text, length);
			_virtualKeyboardState.Result = text;
		}

		/// <summary>
		/// A mutable struct kept in a field and updated in place by the callback while
		/// ShowVirtualKeyboard polls it.
		/// </summary>
		private struct VirtualKeyboardState
		{
			public bool Done;
			public string Result;
		}

		event SocialUserEventHandler ISocialManager.OnUserEvent
		{
			add => OnSocialUserEvent += value;
			remove => OnSocialUserEvent -= value;
		}

		/// <summary>
		/// Local social sign-in flag; it is independent of the Steam logon state, except that
		/// RefreshLoggedOn clears it through SignOut.
		/// </summary>
		private bool _signedInSocial;

		ILocalUser ISocialManager.SignedInUser => _signedInSocial ? PrimaryUser : null;

		private PlatformLanguage _platformLanguage;
		private VirtualKeyboardState _virtualKeyboardState;

		UniTask ISocialManager.SignInPrimary(bool allowUI, CancellationToken cancellationToken)
		{
			// Signing in again while already signed in is a no-op and raises no event.
			if (_signedInSocial)
				return default;
			ValidatePrimaryUserExistsOrThrow();
			// Sign-in requires the Steam account to be logged on; otherwise it throws NotLoggedIn.
			if (PrimaryUser is not {LoggedOn: true})
				throw new PlatformErrorException(new PlatformError(SocialErrorCode.NotLoggedIn));
			_signedInSocial = true;
			OnSocialUserEvent?.Invoke(this, SocialUserEventType.LoggedIn);
			return default;
		}

		UniTask ISocialManager.SignOut(CancellationToken cancellationToken)
		{
			if (!_signedInSocial)
				return default;
			// WillLogOut is raised while the flag is still set, so handlers still see
			// SignedInUser; LoggedOut follows after it is cleared.
			OnSocialUserEvent?.Invoke(this, SocialUserEventType.WillLogOut);
			_signedInSocial = false;
			OnSocialUserEvent?.Invoke(this, SocialUserEventType.LoggedOut);
			return default;
		}

		bool ISocialManager.SupportsFeature(SocialManagerFeature feature)
		{
			switch (feature)
			{
				case SocialManagerFeature.Activity:
				case SocialManagerFeature.Friends:
				case SocialManagerFeature.BlockList:
				case SocialManagerFeature.UserActivitySupport:
				case SocialManagerFeature.Profiles:
				case SocialManagerFeature.GameInvitesWithOverlay:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Clears any current presence, then publishes the activity as Steam rich presence keys.
		/// The title comes from the override or the activity's TitleKey, and the details come from
		/// the override, the DetailsKey, or nothing. The title and details types choose which
		/// steam_display token is used and which RPTitle and RPDetails values are set.
		/// </summary>
		UniTask ISocialManager.SetActivity(IActivityDefinition activity, DynamicActivityData dynamicData,
			CancellationToken cancellationToken)
		{
			if (activity == null)
				throw new ArgumentNullException(nameof(activity));
			ValidatePrimaryUserExistsOrThrow();
			((ISocialManager)this).StopCurrentActivity(ActivityResult.Close, cancellationToken);
			// This check runs after StopCurrentActivity, so an activity without Steam data throws
			// after the previous presence is already cleared.
			if (activity.GetNativeData<ISteamActivityData>() == null)
				throw new ArgumentException($"Activity {activity.Name} did not have native Steam data.", nameof(activity));
			var title = dynamicData.OverrideTitle ?? new ActivityString(ActivityStringType.LocalizationToken, activity.TitleKey);
			var details = dynamicData.OverrideDetails ?? (activity.DetailsKey != null ? new ActivityString(ActivityStringType.LocalizationToken, activity.DetailsKey) : null);
			string tokenToUse;
			// A localized title with no details is passed directly as the display token; no
			// RPTitle is set.
			if (title.Type == ActivityStringType.LocalizationToken && details == null)
			{
				tokenToUse = SteamUtility.LocalizationKeyToRichPresenceToken(title.Content);
			}
			else if (title.Type == ActivityStringType.RawString && details == null)
			{
				SetRichPresenceForPrimary("RPTitle", title.Content);
				tokenToUse = "#RawTitle";
			}
			else if (title.Type == ActivityStringType.LocalizationToken && details is {Type: ActivityStringType.RawString})
			{
				var titleToken = SteamUtility.LocalizationKeyToRichPresenceToken(title.Content);
				SetRichPresenceForPrimary("RPTitle", titleToken);
				SetRichPresenceForPrimary("RPDetails", details.Value.Content);
				tokenToUse = "#TitleWithRawDetails";
			} 
			else if (title.Type == ActivityStringType.LocalizationToken && details is {Type: ActivityStringType.LocalizationToken})
			{
				var titleToken = SteamUtility.LocalizationKeyToRichPresenceToken(title.Content);
				SetRichPresenceForPrimary("RPTitle", titleToken);
				var detailsToken = SteamUtility.LocalizationKeyToRichPresenceToken(details.Value.Content);
				SetRichPresenceForPrimary("RPDetails", detailsToken);
				tokenToUse = "#TitleWithDetails";
			}
			else if (title.Type == ActivityStringType.RawString && details is {Type: ActivityStringType.RawString})
			{
				SetRichPresenceForPrimary("RPTitle", title.Content);
				SetRichPresenceForPrimary("RPDetails", details.Value.Content);
				tokenToUse = "#RawTitleWithRawDetails";
			}
			else
			{
				// Reached when a raw title is combined with localized details, the one pairing no
				// branch handles.
				throw new InvalidOperationException("This should not happen");
			}
			SetRichPresenceForPrimary("steam_display", tokenToUse);
			if (dynamicData.ConnectString != null)
			{
				SetRichPresenceForPrimary("connect", dynamicData.ConnectString);
			}

			// The party size is published only together with a party ID.
			if (dynamicData.PartyID != null)
			{
				SetRichPresenceForPrimary("steam_player_group", dynamicData.PartyID);
				if (dynamicData.PartySize != null)
				{
					SetRichPresenceForPrimary("steam_player_group_size", dynamicData.PartySize.Value.ToString());
				}
			}
			return default;
		}

		UniTask ISocialManager.StopCurrentActivity(ActivityResult result, CancellationToken cancellationToken)
		{
			ValidatePrimaryUserExistsOrThrow();
			// Clears all rich presence keys for the account, not just the ones SetActivity set.
			SteamFriends.ClearRichPresence();
			return default;
		}

		UniTask ISocialManager.GetFriendList(List<NativeUserID> results, CancellationToken cancellationToken)
		{
			ValidatePrimaryUserExistsOrThrow();
			// Lists immediate friends only, appending cached SteamUserID objects to the caller's
			// list.
			var friendCount = SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagImmediate);
			for (int i = 0; i < friendCount; i++)
			{
				var friend = SteamFriends.GetFriendByIndex(i, EFriendFlags.k_EFriendFlagImmediate);
				results.Add(SteamUserID.Cache.Get(friend.m_SteamID));
			}
			return UniTask.CompletedTask;
		}

		UniTask ISocialManager.GetBlockList(List<NativeUserID> results, CancellationToken cancellationToken)
		{
			ValidatePrimaryUserExistsOrThrow();
			// Blocked users are listed through the same friend API using the blocked flag.
			var blockedCount = SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagBlocked);
			for (int i = 0; i < blockedCount; i++)
			{
				var blocked = SteamFriends.GetFriendByIndex(i, EFriendFlags.k_EFriendFlagBlocked);
				results.Add(SteamUserID.Cache.Get(blocked.m_SteamID));
			}
			return UniTask.CompletedTask;
		}

		async UniTask<string> ISocialManager.GetName(NativeUserID nativeUserID, CancellationToken cancellationToken)
		{
			ValidatePrimaryUserExistsOrThrow();
			// Rejects null, non-Steam and invalid IDs with an ArgumentException.
			var steamUserID = CastToValidUserIDOrThrow(nativeUserID);
			// With name-only set to true, a true return means the name is not yet available. The
			// method then waits for OnPersonaStateChange to cache it; a false return means the
			// name can be read at once.
			if (SteamFriends.RequestUserInformation(new CSteamID(steamUserID), true))
			{
				await UniTask.WaitUntil(() => _userIDToName.ContainsKey(steamUserID), cancellationToken: cancellationToken);
				return _userIDToName[steamUserID];
			}
			return SteamFriends.GetFriendPersonaName(new CSteamID(steamUserID));
		}

		UniTask ISocialManager.ViewProfile(NativeUserID nativeUserID, CancellationToken cancellationToken)
		{
			ValidatePrimaryUserExistsOrThrow();
			var steamUserID = CastToValidUserIDOrThrow(nativeUserID);
			SteamFriends.ActivateGameOverlayToUser("steamid", new CSteamID(steamUserID));
			// Each overlay action returns a task that ends only after WaitWhileOverlayEnabled
			// finishes.
			return WaitWhileOverlayEnabled(cancellationToken);
		}

		UniTask ISocialManager.InviteFriendsWithOverlay(string connectString, CancellationToken cancellationToken)
		{
			ValidateConnectStringOrThrow(connectString);
			ValidatePrimaryUserExistsOrThrow();
			SteamFriends.ActivateGameOverlayInviteDialogConnectString(connectString);
			return WaitWhileOverlayEnabled(cancellationToken);
		}

		private async UniTask WaitWhileOverlayEnabled(CancellationToken cancellationToken)
		{
			// Waits a fixed five seconds of real time, which is unaffected by Unity's time scale,
			// before polling the overlay state each frame until it reports disabled.
			await UniTask.Delay(TimeSpan.FromSeconds(5), DelayType.Realtime, cancellationToken: cancellationToken);
			await UniTask.WaitWhile(SteamUtils.IsOverlayEnabled, cancellationToken: cancellationToken);
		}

		private SteamUserID CastToValidUserIDOrThrow(NativeUserID nativeUserID)
		{
			// The pattern matches only a non-null SteamUserID whose Valid is true.
			if (nativeUserID is not SteamUserID {Valid: true} validSteamUserID)
			{
				throw new ArgumentException("Native user ID is not a valid SteamUserID", nameof(nativeUserID));
			}
			return validSteamUserID;
		}

		private static void ValidateConnectStringOrThrow(string connectString)
		{
			// Null, empty and whitespace-only connect strings are rejected before the overlay is
			// opened.
			if (string.IsNullOrWhiteSpace(connectString))
				throw new ArgumentException("connectString was null, empty, or whitespace.", nameof(connectString));
		}
		
	}
}
