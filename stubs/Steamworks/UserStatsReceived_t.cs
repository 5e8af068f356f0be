// Stand-in for Steamworks.NET's callback UserStatsReceived_t: the fields this library reads.
namespace Steamworks
{
    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }
}
