// Stand-in for Steamworks.NET's EGamepadTextInputLineMode.
namespace Steamworks
{
    public enum EGamepadTextInputLineMode
    {
        k_EGamepadTextInputLineModeSingleLine = 0,
        k_EGamepadTextInputLineModeMultipleLines = 1
    }
}
