// Stand-in for Steamworks.NET's CGameID: a game ID, here made only from an app ID.
namespace Steamworks
{
    public struct CGameID
    {
        public ulong m_GameID;

        public CGameID(AppId_t appId)
        {
            m_GameID = appId.m_AppId;
        }

        public AppId_t AppID() => new AppId_t((uint) (m_GameID & 0xFFFFFF));
    }
}
