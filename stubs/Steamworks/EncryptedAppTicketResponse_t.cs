// Stand-in for Steamworks.NET's callback EncryptedAppTicketResponse_t: the fields this library reads.
namespace Steamworks
{
    public struct EncryptedAppTicketResponse_t
    {
        public EResult m_eResult;
    }
}
