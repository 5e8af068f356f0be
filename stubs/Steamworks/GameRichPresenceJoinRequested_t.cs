// Stand-in for Steamworks.NET's callback GameRichPresenceJoinRequested_t: the fields this library reads.
namespace Steamworks
{
    public struct GameRichPresenceJoinRequested_t
    {
        public string m_rgchConnect;
    }
}
