// Stand-in for Steamworks.NET's HAuthTicket: the handle of an auth ticket; 0 is invalid.
namespace Steamworks
{
    public record struct HAuthTicket(uint m_HAuthTicket)
    {
        public static readonly HAuthTicket Invalid = new HAuthTicket(0);
    }
}
