/*
 * Names the kinds of virtual keyboard a VirtualKeyboardArgs can request.
 */
namespace Calviren.Platform
{
    public enum VirtualKeyboardType
    {
        Default,
        Password
    }
}
