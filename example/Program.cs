// The game's part, and no more: a client set as running, the game's settings and definitions, then
// each part of the library in turn, printing what it gives back.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Calviren.Platform;
using Calviren.Platform.Steam;
using Steamworks;
using Client = Steamworks.SimulatedSteamClient;

// The app ID matches GameSettings.AppID below, and the seeded users, achievements, stat and
// filtered word match the definitions and inputs used further down.
Client.RunningApp = new AppId_t(480);
Client.UserID = new CSteamID(76561198000000001);
Client.PersonaName = "Player";
Client.LoggedOn = true;
Client.Language = "english";
// Two users carry the immediate-friend flag and one carries the blocked flag.
Client.Users.Add(new Client.User { ID = 76561198000000002, Name = "Ada", Relationship = EFriendFlags.k_EFriendFlagImmediate });
Client.Users.Add(new Client.User { ID = 76561198000000003, Name = "Linus", Relationship = EFriendFlags.k_EFriendFlagImmediate });
Client.Users.Add(new Client.User { ID = 76561198000000004, Name = "Troll", Relationship = EFriendFlags.k_EFriendFlagBlocked });
// These keys match the APINames of the two definitions below, and both start not completed;
// "coins" is the Collector's ProgressStatName.
Client.Achievements["FIRST_WIN"] = false;
Client.Achievements["COLLECTOR"] = false;
Client.Stats["coins"] = 0;
// "darn" occurs in the chat text masked further down.
Client.FilteredWords.Add("darn");

// One object serves as both the platform settings and the Steam settings; its AppID matches the
// running app above.
var settings = new GameSettings();
var dlc = new GameDefinition { Name = "Expansion", Identifier = 1001 };
var achievements = new[]
{
    new GameDefinition { Name = "First win", APIName = "FIRST_WIN" },
    new GameDefinition { Name = "Collector", Type = AchievementType.Progress, APIName = "COLLECTOR", ProgressStatName = "coins" }
};

var steam = new SteamManager(settings, settings, new IDLCDefinition[] { dlc });
await steam.Initialize();
Console.WriteLine($"Initialized: app {steam.GameID.AppID()}, language {steam.PlatformLanguage}");
// The cast to the Steam user type is needed because the ticket members printed after the token
// request are not on INativeLocalUser. The cast throws if another type comes back.
var user = (Calviren.Platform.Steam.SteamUser) await steam.RequestPrimaryUser();
Console.WriteLine($"Primary user: {user.Name} {user.NativeID}, logged on: {user.LoggedOn}");
var social = (ISocialManager) steam;
await social.SignInPrimary(false);
Console.WriteLine($"Signed in to social: {social.SignedInUser?.Name}");
// As a rich presence token, the title key would become "#activity_menu", since SteamUtility turns
// '.' into '_'.
await social.SetActivity(new GameDefinition { Name = "Menu", TitleKey = "activity.menu" }, new DynamicActivityData { ConnectString = "+join 1" });
Console.WriteLine($"Activity: {string.Join(", ", Client.RichPresence)}");
var friends = new List<NativeUserID>();
// The call fills the list the caller passes in; it returns nothing.
await social.GetFriendList(friends);
await PrintNames("Friend", friends);
var blocked = new List<NativeUserID>();
await social.GetBlockList(blocked);
await PrintNames("Blocked", blocked);
// ProfanityContext is left at its default, GeneralChat.
var masked = await steam.MaskProfanity("well darn it", new MaskProfanityParameters { SourceUserID = user.NativeID });
Console.WriteLine($"Masked chat: {masked.ResultString}");
Console.WriteLine($"Owns {dlc.Name}: {await steam.QueryDLCOwnership(new DLCKey(dlc), NativeLocalUserKey.PrimaryUser)}");
// The primary user key has a null LocalID, so the request goes to the user registered as primary,
// or throws InvalidOperationException if there is none.
await steam.RequestNetworkToken(NativeLocalUserKey.PrimaryUser, new RequestNetworkTokenParams { AuthTicketIdentifier = "game-backend" });
Console.WriteLine($"Network token: {user.HasNetworkToken}, app ticket {user.EncryptedAppTicket.Length} bytes, session ticket {user.SessionTicket.Length} bytes");

// In AchievementManagerBase's lookups, keys built from definitions outside this array throw
// ArgumentException.
var achievementManager = new SteamAchievementManager(steam, achievements);
await achievementManager.Initialize();
await achievementManager.SetProgress(new AchievementKey(achievements[1]), NativeLocalUserKey.PrimaryUser, 40);
await achievementManager.Complete(new AchievementKey(achievements[0]), NativeLocalUserKey.PrimaryUser);
foreach (var achievement in achievements)
{
    var key = new AchievementKey(achievement);
    Console.WriteLine($"{achievement.Name}: completed {achievementManager.IsCompleted(key, NativeLocalUserKey.PrimaryUser)}, progress {achievementManager.GetProgress(key, NativeLocalUserKey.PrimaryUser)}");
}
// This is disposed before steam, whose Dispose forgets the registered users that the achievement
// manager resolves user keys through.
achievementManager.Dispose();
steam.Dispose();
Console.WriteLine($"Disposed: initialized {steam.Initialized}");

// Asks for one name at a time, in list order.
async Task PrintNames(string title, List<NativeUserID> ids)
{
    foreach (var id in ids)
        Console.WriteLine($"{title}: {await social.GetName(id)} {id}");
}

internal class GameSettings : IPlatformSettings, ISteamPlatformSettings
{
    public uint AppID => 480;
}

/// <summary>A definition of the game's, carrying its Steam data itself.</summary>
internal class GameDefinition : IAchievementDefinition, IDLCDefinition, IActivityDefinition, ISteamAchievementData, ISteamDLCData, ISteamActivityData
{
    public string Name { get; init; }
    public AchievementType Type { get; init; }
    public string TitleKey { get; init; }
    public string DetailsKey { get; init; }
    public string APIName { get; init; }
    public string ProgressStatName { get; init; }
    public uint Identifier { get; init; }

    /// <summary>
    /// Returns this object for each Steam data interface it implements, so every definition carries
    /// its own Steam data; null for other types.
    /// </summary>
    public T GetNativeData<T>() where T : class => this as T;
}
