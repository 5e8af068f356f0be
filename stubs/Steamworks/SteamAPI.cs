// Stand-in for Steamworks.NET's SteamAPI, over the simulated client.
namespace Steamworks
{
    public static class SteamAPI
    {
        /// <summary>True when the client runs another app: the game was not started through it.</summary>
        public static bool RestartAppIfNecessary(AppId_t unOwnAppID)
        {
            return SimulatedSteamClient.RunningApp != AppId_t.Invalid && SimulatedSteamClient.RunningApp != unOwnAppID;
        }

        public static bool Init() => SimulatedSteamClient.RunningApp != AppId_t.Invalid;

        public static void RunCallbacks() => SimulatedSteamClient.RunCallbacks();

        /// <summary>Drops every registered handler and every callback not yet run.</summary>
        public static void Shutdown() => SimulatedSteamClient.Shutdown();
    }
}
