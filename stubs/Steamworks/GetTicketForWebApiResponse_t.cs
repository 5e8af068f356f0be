// Stand-in for Steamworks.NET's callback GetTicketForWebApiResponse_t: the fields this library reads.
namespace Steamworks
{
    public struct GetTicketForWebApiResponse_t
    {
        public HAuthTicket m_hAuthTicket;
        public EResult m_eResult;
        public int m_cubTicket;
        public byte[] m_rgubTicket;
    }
}
