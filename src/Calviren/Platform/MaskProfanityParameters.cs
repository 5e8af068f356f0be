namespace Calviren.Platform
{
    public struct MaskProfanityParameters
    {
        public ProfanityContext ProfanityContext;

        /// <summary>
        /// Who wrote the text; null when unknown.
        /// </summary>
        public NativeUserID SourceUserID;
    }
}
