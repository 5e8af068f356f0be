/*
 * An exception carrying a PlatformError; its message is "Platform error: " followed by the error's
 * code name.
 */
using System;

namespace Calviren.Platform
{
    public class PlatformErrorException : Exception
    {
        public PlatformError Error { get; }

        public PlatformErrorException(PlatformError error, Exception inner = null) : base($"Platform error: {error}", inner)
        {
            Error = error;
        }
    }
}
