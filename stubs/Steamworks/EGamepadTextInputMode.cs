// Stand-in for Steamworks.NET's EGamepadTextInputMode.
namespace Steamworks
{
    public enum EGamepadTextInputMode
    {
        k_EGamepadTextInputModeNormal = 0,
        k_EGamepadTextInputModePassword = 1
    }
}
