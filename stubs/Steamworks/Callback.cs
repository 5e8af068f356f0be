// Stand-in for Steamworks.NET's Callback<T>: a handler that SteamAPI.RunCallbacks calls for each T the client sends.
using System;

namespace Steamworks
{
    public sealed class Callback<T> where T : struct
    {
        public static Callback<T> Create(Action<T> func)
        {
            var callback = new Callback<T>();
            SimulatedSteamClient.Listen(callback, value =>
            {
                if (value is T typed)
                    func(typed);
            });
            return callback;
        }

        public void Unregister() => SimulatedSteamClient.Unregister(this);
    }
}
