// Stand-in for Steamworks.NET's callback UserStatsStored_t: the fields this library reads.
namespace Steamworks
{
    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }
}
