/*
 * The kind of text MaskProfanityParameters says is being masked; GeneralChat is the default.
 */
namespace Calviren.Platform
{
    public enum ProfanityContext
    {
        GeneralChat,
        Name,
        ChatRoomName,
        Login
    }
}
