/*
 * Forwards to PlatformLogger with "Steam" as the source. Verbose lines go out at info level.
 */
namespace Calviren.Platform.Steam
{
    /// <summary>
    /// Logs through PlatformLogger with Steam as the source.
    /// </summary>
    internal static class SteamLogger
    {
        private const string Source = "Steam";

        public static void LogVerbose(string message, Domain? domain = null) => PlatformLogger.LogInfo(Source, message, domain);

        /// <summary>
        /// Passes no domain, so the line takes any open DomainScope's domain.
        /// </summary>
        public static void LogInfo(string message) => PlatformLogger.LogInfo(Source, message);

        public static void LogWarn(string message, Domain? domain = null) => PlatformLogger.LogWarn(Source, message, domain);

        public static void LogError(string message) => PlatformLogger.LogError(Source, message);
    }
}
