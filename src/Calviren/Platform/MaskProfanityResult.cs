/*
 * What MaskProfanity gives back: the text it was given and its masked form.
 */
namespace Calviren.Platform
{
    public struct MaskProfanityResult
    {
        public string OriginalString;
        public string ResultString;
    }
}
