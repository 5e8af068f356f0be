// Stand-in for Steamworks.NET's SteamAPICall_t: the handle of an asynchronous call; 0 is invalid.
namespace Steamworks
{
    public record struct SteamAPICall_t(ulong m_SteamAPICall)
    {
        public static readonly SteamAPICall_t Invalid = new SteamAPICall_t(0);
    }
}
