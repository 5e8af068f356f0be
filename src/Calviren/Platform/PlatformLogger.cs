using System;
using System.Threading;

namespace Calviren.Platform
{
    /// <summary>
    /// Writes the platform layer's log lines to Unity's log, tagged with their source and domain.
    /// </summary>
    public static class PlatformLogger
    {
        private static readonly AsyncLocal<Domain?> CurrentDomain = new AsyncLocal<Domain?>();

        /// <summary>
        /// While open, across awaits too, lines logged with no domain of their own carry this
        /// scope's domain. Disposing restores the domain open before.
        /// </summary>
        public readonly struct DomainScope : IDisposable
        {
            private readonly Domain? _previous;

            public DomainScope(Domain domain)
            {
                _previous = CurrentDomain.Value;
                CurrentDomain.Value = domain;
            }

            public void Dispose() => CurrentDomain.Value = _previous;
        }

        public static void LogInfo(string source, string message, Domain? domain = null) => UnityEngine.Debug.Log(Format(source, message, domain));

        public static void LogWarn(string source, string message, Domain? domain = null) => UnityEngine.Debug.LogWarning(Format(source, message, domain));

        public static void LogError(string source, string message, Domain? domain = null) => UnityEngine.Debug.LogError(Format(source, message, domain));

        private static string Format(string source, string message, Domain? domain)
        {
            domain ??= CurrentDomain.Value;
            return domain == null ? $"[{source}] {message}" : $"[{source}][{domain}] {message}";
        }
    }
}
