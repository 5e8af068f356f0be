using System;
using System.Threading.Tasks;
using Steamworks;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Calviren.Platform.Steam.Tests
{
    /// <summary>
    /// The game's part: its settings and definitions. One class serves every kind, with Steam data
    /// unless HasSteamData is false.
    /// </summary>
    public class Definition : IPlatformSettings, ISteamPlatformSettings, IAchievementDefinition, IDLCDefinition, IActivityDefinition,
        ISteamAchievementData, ISteamDLCData, ISteamActivityData
    {
        public uint AppID => SteamTestBase.AppID;
        public string Name { get; set; }
        public AchievementType Type { get; set; }
        public string TitleKey { get; set; }
        public string DetailsKey { get; set; }
        public string APIName { get; set; }
        public string ProgressStatName { get; set; }
        public uint Identifier { get; set; }
        public bool HasSteamData { get; set; } = true;

        public T GetNativeData<T>() where T : class => HasSteamData ? this as T : null;
    }

    /// <summary>
    /// Each test starts on a client that runs the game for a logged-on player, with a SteamManager
    /// as the game creates it, and disposes that manager at its end.
    /// </summary>
    public abstract class SteamTestBase : IDisposable
    {
        public const uint AppID = 480;
        protected const ulong PlayerID = 76561198000000001;
        protected static readonly Definition Dlc = new Definition { Name = "Expansion", Identifier = 1001 };
        protected static readonly Definition DlcWithoutSteamData = new Definition { Name = "Bonus", HasSteamData = false };
        protected readonly SteamManager Manager;

        protected ISocialManager Social => Manager;

        protected SteamTestBase()
        {
            SimulatedSteamClient.Reset();
            SimulatedSteamClient.RunningApp = new AppId_t(AppID);
            SimulatedSteamClient.UserID = new CSteamID(PlayerID);
            SimulatedSteamClient.PersonaName = "Player";
            SimulatedSteamClient.LoggedOn = true;
            var settings = new Definition();
            Manager = new SteamManager(settings, settings, new IDLCDefinition[] { Dlc, DlcWithoutSteamData });
        }

        /// <summary>
        /// Initializes the manager and requests the primary user, as the game does on start.
        /// </summary>
        protected async Task<SteamUser> Start()
        {
            await Manager.Initialize();
            return (SteamUser) await Manager.RequestPrimaryUser();
        }

        public void Dispose() => Manager.Dispose();
    }
}
