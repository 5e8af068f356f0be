using System;
using System.Collections.Concurrent;

namespace Calviren.Platform
{
    /// <summary>
    /// Hands out one ID instance per value. Safe to use from the thread that runs Steam callbacks.
    /// </summary>
    public class NativeIDCache<TID, TValue>
    {
        private readonly ConcurrentDictionary<TValue, TID> _instances = new ConcurrentDictionary<TValue, TID>();
        private readonly Func<TValue, TID> _create;

        public NativeIDCache(Func<TValue, TID> create)
        {
            _create = create;
        }

        public TID Get(TValue value) => _instances.GetOrAdd(value, _create);
    }
}
