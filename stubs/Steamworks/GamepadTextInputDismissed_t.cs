// Stand-in for Steamworks.NET's callback GamepadTextInputDismissed_t: the fields this library reads.
namespace Steamworks
{
    public struct GamepadTextInputDismissed_t
    {
        public bool m_bSubmitted;
    }
}
