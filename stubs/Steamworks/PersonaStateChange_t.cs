// Stand-in for Steamworks.NET's callback PersonaStateChange_t: the fields this library reads.
namespace Steamworks
{
    public struct PersonaStateChange_t
    {
        public ulong m_ulSteamID;
        public EPersonaChange m_nChangeFlags;
    }
}
