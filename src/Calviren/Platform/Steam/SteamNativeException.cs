/*
 * Exception that carries a Steamworks EResult code next to its message, so callers can branch on
 * the code instead of parsing the text.
 */
using Steamworks;
using System;

namespace Calviren.Platform.Steam
{
    public class SteamNativeException : Exception
    {
        public readonly EResult EResult;

        /// <summary>
        /// Failures with only a message store k_EResultNone as their code.
        /// </summary>
        internal SteamNativeException(string message) : base(message) => EResult = EResult.k_EResultNone;

        internal SteamNativeException(EResult er) : base($"Operation failed with EResult {er}") => EResult = er;

        internal SteamNativeException(EResult er, string message) : base($"Operation failed with EResult {er}:\n" + message) => EResult = er;
    }
}
