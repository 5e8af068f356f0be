namespace Calviren.Platform
{
    /// <summary>
    /// An error of the platform layer or of its social side; it keeps which.
    /// </summary>
    public readonly struct PlatformError
    {
        public readonly PlatformErrorCode? PlatformErrorCode;
        public readonly SocialErrorCode? SocialErrorCode;

        public PlatformError(PlatformErrorCode code)
        {
            PlatformErrorCode = code;
            SocialErrorCode = null;
        }

        public PlatformError(SocialErrorCode code)
        {
            PlatformErrorCode = null;
            SocialErrorCode = code;
        }

        public override string ToString() => PlatformErrorCode?.ToString() ?? SocialErrorCode.ToString();
    }
}
