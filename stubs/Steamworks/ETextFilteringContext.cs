// Stand-in for Steamworks.NET's ETextFilteringContext.
namespace Steamworks
{
    public enum ETextFilteringContext
    {
        k_ETextFilteringContextUnknown = 0,
        k_ETextFilteringContextGameContent = 1,
        k_ETextFilteringContextChat = 2,
        k_ETextFilteringContextName = 3
    }
}
