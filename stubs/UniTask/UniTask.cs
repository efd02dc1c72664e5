// Stand-in for UniTask (Cysharp.Threading.Tasks): awaitable task structs on System.Threading.Tasks, timed by the Host frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        /// <summary>
        /// Because the struct wraps a Task, it can be awaited any number of times, whereas a
        /// UniTask returned by UniTask's own async methods may be awaited only once.
        /// </summary>
        readonly Task task;

        public UniTask(Task task)
        {
            this.task = task;
        }

        internal Task Inner => task ?? Task.CompletedTask;

        public Awaiter GetAwaiter()
        {
            return new Awaiter(Inner);
        }

        public Task AsTask()
        {
            return Inner;
        }

        // The continuation runs on the awaiting code's SynchronizationContext (Host.Context inside a frame);
        // without one, it runs on the thread that completes the task, as UniTask does.
        internal static void Continue(Task task, Action continuation)
        {
            if (SynchronizationContext.Current != null)
            {
                task.GetAwaiter().UnsafeOnCompleted(continuation);
                return;
            }
            task.ContinueWith(_ => continuation(), CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        // Completes on the Update of the next frame.
        public static UniTask Yield()
        {
            var source = new TaskCompletionSource<bool>();
            PlayerLoop.AddUpdate(() =>
            {
                source.TrySetResult(true);
                return false;
            });
            return new UniTask(source.Task);
        }

        // Counts frame time (unscaled when ignoreTimeScale) in each Update from the next frame on.
        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false)
        {
            return Delay(TimeSpan.FromMilliseconds(millisecondsDelay), ignoreTimeScale);
        }

        /// <summary>
        /// A zero or negative span completes on the first Update run, while UniTask throws
        /// ArgumentOutOfRangeException for a negative delay; neither overload takes the
        /// PlayerLoopTiming or CancellationToken arguments that UniTask's Delay accepts.
        /// </summary>
        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false)
        {
            var source = new TaskCompletionSource<bool>();
            double elapsed = 0;
            PlayerLoop.AddUpdate(() =>
            {
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                if (elapsed < delayTimeSpan.TotalSeconds)
                {
                    return true;
                }
                source.TrySetResult(true);
                return false;
            });
            return new UniTask(source.Task);
        }

        // There is no physics step: the next frame's Update stands for the next FixedUpdate.
        public static UniTask WaitForFixedUpdate()
        {
            return Yield();
        }

        // Polls the predicate once a frame, from the next frame's Update on.
        public static UniTask WaitUntil(Func<bool> predicate)
        {
            var source = new TaskCompletionSource<bool>();
            PlayerLoop.AddUpdate(() =>
            {
                try
                {
                    if (!predicate())
                    {
                        return true;
                    }
                    source.TrySetResult(true);
                }
                catch (Exception e)
                {
                    source.TrySetException(e);
                }
                return false;
            });
            return new UniTask(source.Task);
        }

        // Completes at the end of the current frame (the next one when called outside a frame).
        public static UniTask WaitForEndOfFrame(MonoBehaviour coroutineRunner)
        {
            var source = new TaskCompletionSource<bool>();
            PlayerLoop.AddEndOfFrame(() => source.TrySetResult(true));
            return new UniTask(source.Task);
        }

        // Already on the main thread: completes at once; otherwise the rest runs in the next frame.
        public static UniTask SwitchToMainThread()
        {
            if (SynchronizationContext.Current == Host.Context)
            {
                return new UniTask(null);
            }
            return Yield();
        }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly Task task;
            readonly TaskAwaiter awaiter;

            public Awaiter(Task task)
            {
                this.task = task;
                awaiter = task.GetAwaiter();
            }

            public bool IsCompleted => awaiter.IsCompleted;

            public void GetResult()
            {
                awaiter.GetResult();
            }

            public void OnCompleted(Action continuation)
            {
                UniTask.Continue(task, continuation);
            }

            public void UnsafeOnCompleted(Action continuation)
            {
                UniTask.Continue(task, continuation);
            }
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        readonly Task<T> task;

        public UniTask(Task<T> task)
        {
            this.task = task;
        }

        public UniTask(T result)
        {
            task = Task.FromResult(result);
        }

        internal Task<T> Inner => task ?? Task.FromResult(default(T));

        public Awaiter GetAwaiter()
        {
            return new Awaiter(Inner);
        }

        public Task<T> AsTask()
        {
            return Inner;
        }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly Task task;
            readonly TaskAwaiter<T> awaiter;

            public Awaiter(Task<T> task)
            {
                this.task = task;
                awaiter = task.GetAwaiter();
            }

            public bool IsCompleted => awaiter.IsCompleted;

            public T GetResult()
            {
                return awaiter.GetResult();
            }

            public void OnCompleted(Action continuation)
            {
                UniTask.Continue(task, continuation);
            }

            public void UnsafeOnCompleted(Action continuation)
            {
                UniTask.Continue(task, continuation);
            }
        }
    }

    public struct AsyncUniTaskMethodBuilder
    {
        AsyncTaskMethodBuilder inner;

        public static AsyncUniTaskMethodBuilder Create()
        {
            return new AsyncUniTaskMethodBuilder { inner = AsyncTaskMethodBuilder.Create() };
        }

        public UniTask Task => new UniTask(inner.Task);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            inner.Start(ref stateMachine);
        }

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
            inner.SetStateMachine(stateMachine);
        }

        public void SetResult()
        {
            inner.SetResult();
        }

        public void SetException(Exception exception)
        {
            inner.SetException(exception);
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            inner.AwaitOnCompleted(ref awaiter, ref stateMachine);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            inner.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }
    }

    public struct AsyncUniTaskMethodBuilder<T>
    {
        AsyncTaskMethodBuilder<T> inner;

        public static AsyncUniTaskMethodBuilder<T> Create()
        {
            return new AsyncUniTaskMethodBuilder<T> { inner = AsyncTaskMethodBuilder<T>.Create() };
        }

        public UniTask<T> Task => new UniTask<T>(inner.Task);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            inner.Start(ref stateMachine);
        }

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
            inner.SetStateMachine(stateMachine);
        }

        public void SetResult(T result)
        {
            inner.SetResult(result);
        }

        public void SetException(Exception exception)
        {
            inner.SetException(exception);
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            inner.AwaitOnCompleted(ref awaiter, ref stateMachine);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            inner.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }
    }

    public static class UniTaskExtensions
    {
        // Runs without being awaited; a failure is logged, as UniTask reports unobserved exceptions.
        public static void Forget(this UniTask task)
        {
            task.Inner.ContinueWith(t => Debug.LogException(t.Exception.InnerException),
                CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.Default);
        }

        // An enumerator for StartCoroutine that yields each frame until the task is done, then rethrows its failure.
        public static IEnumerator ToCoroutine(this UniTask task, Action<Exception> exceptionHandler = null)
        {
            var inner = task.Inner;
            while (!inner.IsCompleted)
            {
                yield return null;
            }
            if (inner.IsFaulted)
            {
                var exception = inner.Exception.InnerException;
                if (exceptionHandler == null)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }
                exceptionHandler(exception);
            }
        }
    }

    // The UniTask timings on the Host frame loop: Update items run in Host.Update until they return false,
    // end-of-frame items once in Host.EndOfFrame. Items added while a list runs wait for the next frame.
    internal static class PlayerLoop
    {
        static readonly object gate = new object();
        static List<Func<bool>> update = new List<Func<bool>>();
        static List<Action> endOfFrame = new List<Action>();

        static PlayerLoop()
        {
            Host.Update += RunUpdate;
            Host.EndOfFrame += RunEndOfFrame;
        }

        public static void AddUpdate(Func<bool> item)
        {
            lock (gate)
            {
                update.Add(item);
            }
        }

        public static void AddEndOfFrame(Action item)
        {
            lock (gate)
            {
                endOfFrame.Add(item);
            }
        }

        static void RunUpdate()
        {
            List<Func<bool>> running;
            lock (gate)
            {
                running = update;
                update = new List<Func<bool>>();
            }
            var keep = new List<Func<bool>>();
            foreach (var item in running)
            {
                if (item())
                {
                    keep.Add(item);
                }
            }
            lock (gate)
            {
                keep.AddRange(update);
                update = keep;
            }
        }

        static void RunEndOfFrame()
        {
            List<Action> running;
            lock (gate)
            {
                running = endOfFrame;
                endOfFrame = new List<Action>();
            }
            foreach (var item in running)
            {
                item();
            }
        }
    }
}
