// Stand-in for Steamworks.NET's SteamAPIWarningMessageHook_t: how the client hands its warnings to the game.
namespace Steamworks
{
    public delegate void SteamAPIWarningMessageHook_t(int nSeverity, System.Text.StringBuilder pchDebugText);
}
