// Stand-in for Steamworks.NET's CallResult<T>: a handler that SteamAPI.RunCallbacks calls once the call set on it ends.
using System;

namespace Steamworks
{
    public sealed class CallResult<T> : IDisposable where T : struct
    {
        private readonly Action<T, bool> _func;

        public CallResult(Action<T, bool> func)
        {
            _func = func;
        }

        public void Set(SteamAPICall_t hAPICall) => SimulatedSteamClient.Await(this, hAPICall.m_SteamAPICall, value => _func((T) value, false));

        public void Cancel() => SimulatedSteamClient.Unregister(this);

        public void Dispose() => Cancel();
    }
}
