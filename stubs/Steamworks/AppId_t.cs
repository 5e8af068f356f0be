// Stand-in for Steamworks.NET's AppId_t: a Steam app ID; 0 is invalid.
namespace Steamworks
{
    public record struct AppId_t(uint m_AppId)
    {
        public static readonly AppId_t Invalid = new AppId_t(0);

        public override string ToString() => m_AppId.ToString();
    }
}
