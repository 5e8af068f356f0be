// Stand-in for Steamworks.NET's EPersonaChange.
namespace Steamworks
{
    [System.Flags]
    public enum EPersonaChange
    {
        k_EPersonaChangeName = 0x0001
    }
}
