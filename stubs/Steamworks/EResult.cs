// Stand-in for Steamworks.NET's EResult: the results that this stand-in gives.
namespace Steamworks
{
    public enum EResult
    {
        k_EResultNone = 0,
        k_EResultOK = 1,
        k_EResultFail = 2
    }
}
