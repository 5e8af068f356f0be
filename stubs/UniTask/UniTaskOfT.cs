// Stand-in for UniTask<T> (Cysharp.Threading.Tasks): an awaitable over System.Threading.Tasks.Task<T>.
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Cysharp.Threading.Tasks
{
    /// <summary>
    /// Returns a TaskAwaiter&lt;T&gt;, not UniTask's own UniTask&lt;T&gt;.Awaiter.
    /// </summary>
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        private readonly Task<T> _task;

        public UniTask(Task<T> task)
        {
            _task = task;
        }

        public TaskAwaiter<T> GetAwaiter() => (_task ?? Task.FromResult(default(T))).GetAwaiter();
    }
}
