// Stand-in for Steamworks.NET's DllCheck: the stand-in is its own matching binary.
namespace Steamworks
{
    public static class DllCheck
    {
        public static bool Test() => true;
    }
}
