// Stand-in for Steamworks.NET's Packsize check: the stand-in is its own matching binary.
namespace Steamworks
{
    public static class Packsize
    {
        public static bool Test() => true;
    }
}
