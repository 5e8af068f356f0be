// Stand-in for Steamworks.NET's SteamClient: the simulated client sends its warnings through the hook.
namespace Steamworks
{
    public static class SteamClient
    {
        public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t function) => SimulatedSteamClient.WarningHook = function;
    }
}
