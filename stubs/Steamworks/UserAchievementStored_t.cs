// Stand-in for Steamworks.NET's callback UserAchievementStored_t: the fields this library reads.
namespace Steamworks
{
    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
        public string m_rgchAchievementName;
    }
}
