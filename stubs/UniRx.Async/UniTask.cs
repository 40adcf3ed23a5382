// Stand-in for UniRx.Async's UniTask: the return type of async methods, awaitable, and yieldable in a coroutine,
// which then waits for its end.
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace UniRx.Async
{
    [AsyncMethodBuilder(typeof(UniTaskMethodBuilder))]
    public readonly struct UniTask : IEnumerator
    {
        readonly Task task;
        public UniTask(Task task) { this.task = task; }
        Task Task => task ?? Task.CompletedTask;

        /// <summary>
        /// Awaiting uses the wrapped Task's TaskAwaiter, whereas UniTask has an awaiter type of its
        /// own; a default UniTask awaits as already complete in both.
        /// </summary>
        public TaskAwaiter GetAwaiter() => Task.GetAwaiter();
        public object Current => null;
        public void Reset() { }

        public bool MoveNext()
        {
            if (!Task.IsCompleted) return true;
            Task.GetAwaiter().GetResult();
            return false;
        }
    }

    public struct UniTaskMethodBuilder
    {
        AsyncTaskMethodBuilder builder;

        public static UniTaskMethodBuilder Create() => new UniTaskMethodBuilder { builder = AsyncTaskMethodBuilder.Create() };
        public UniTask Task => new UniTask(builder.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => builder.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => builder.SetStateMachine(stateMachine);
        public void SetResult() => builder.SetResult();
        public void SetException(Exception exception) => builder.SetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => builder.AwaitOnCompleted(ref awaiter, ref stateMachine);

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }
}
