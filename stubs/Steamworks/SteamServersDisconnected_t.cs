// Stand-in for Steamworks.NET's callback SteamServersDisconnected_t: the fields this library reads.
namespace Steamworks
{
    public struct SteamServersDisconnected_t
    {
        public EResult m_eResult;
    }
}
