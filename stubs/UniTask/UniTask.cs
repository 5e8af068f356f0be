// Stand-in for UniTask (Cysharp.Threading.Tasks), which no registry serves: an awaitable over
// System.Threading.Tasks.Task. A frame is a short real wait, as there is no player loop here.
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Cysharp.Threading.Tasks
{
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        private readonly Task _task;

        public UniTask(Task task)
        {
            _task = task;
        }

        public static UniTask CompletedTask => default;

        public TaskAwaiter GetAwaiter() => (_task ?? Task.CompletedTask).GetAwaiter();

        public static UniTask<T> FromResult<T>(T value) => new UniTask<T>(Task.FromResult(value));

        public static UniTask Yield() => Yield(CancellationToken.None);

        public static UniTask Yield(CancellationToken cancellationToken) => new UniTask(Task.Delay(1, cancellationToken));

        public static async UniTask WaitUntil(Func<bool> predicate, CancellationToken cancellationToken = default)
        {
            while (!predicate())
            {
                await Yield(cancellationToken);
            }
        }

        public static UniTask WaitWhile(Func<bool> predicate, CancellationToken cancellationToken = default) => WaitUntil(() => !predicate(), cancellationToken);

        public static UniTask Delay(TimeSpan delayTimeSpan, DelayType delayType, CancellationToken cancellationToken = default) => new UniTask(Task.Delay(delayTimeSpan, cancellationToken));

        /// <summary>
        /// Lets the work run on unobserved; a fault is logged instead of being lost.
        /// </summary>
        public void Forget()
        {
            _task?.ContinueWith(task => UnityEngine.Debug.LogError(task.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
