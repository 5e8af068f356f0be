/*
 * Tells whether an ActivityString's Content is a localization key or raw text.
 */
namespace Calviren.Platform
{
    public enum ActivityStringType
    {
        LocalizationToken,
        RawString
    }
}
