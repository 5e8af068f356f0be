// Stand-in for Steamworks.NET's callback SteamServersConnected_t, which carries nothing.
namespace Steamworks
{
    public struct SteamServersConnected_t
    {
    }
}
