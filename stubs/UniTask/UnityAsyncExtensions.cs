// Stand-in for UniTask (Cysharp.Threading.Tasks): UniTaskCompletionSource, and awaiting Unity's async operations, web requests and coroutine enumerators on the Host frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

namespace Cysharp.Threading.Tasks
{
    public class UniTaskCompletionSource<T>
    {
        readonly TaskCompletionSource<T> source = new TaskCompletionSource<T>();

        public UniTask<T> Task => new UniTask<T>(source.Task);
        public bool TrySetResult(T result) => source.TrySetResult(result);
        public bool TrySetException(Exception exception) => source.TrySetException(exception);
        public bool TrySetCanceled() => source.TrySetCanceled();
    }

    // Thrown by an awaited web request that ends with an error result, as UniTask does.
    public class UnityWebRequestException : Exception
    {
        public UnityWebRequestException(UnityWebRequest unityWebRequest) : base(unityWebRequest.error)
        {
            UnityWebRequest = unityWebRequest;
        }

        public UnityWebRequest UnityWebRequest { get; }
        public UnityWebRequest.Result Result => UnityWebRequest.result;
        public string Error => UnityWebRequest.error;
        public long ResponseCode => UnityWebRequest.responseCode;
    }

    public static class UnityAsyncExtensions
    {
        /// <summary>
        /// Takes none of the IProgress, PlayerLoopTiming or CancellationToken arguments that
        /// UniTask's ToUniTask accepts, and a null operation is not checked before its completed
        /// event is used.
        /// </summary>
        public static UniTask ToUniTask(this AsyncOperation asyncOperation)
        {
            var source = new TaskCompletionSource<bool>();
            asyncOperation.completed += _ => source.TrySetResult(true);
            return new UniTask(source.Task);
        }

        public static UniTask<UnityWebRequest> ToUniTask(this UnityWebRequestAsyncOperation asyncOperation)
        {
            var source = new TaskCompletionSource<UnityWebRequest>();
            asyncOperation.completed += _ =>
            {
                var request = asyncOperation.webRequest;
                if (request.result == UnityWebRequest.Result.Success)
                    source.TrySetResult(request);
                else
                    source.TrySetException(new UnityWebRequestException(request));
            };
            return new UniTask<UnityWebRequest>(source.Task);
        }

        public static UniTask.Awaiter GetAwaiter(this AsyncOperation asyncOperation) => asyncOperation.ToUniTask().GetAwaiter();
        public static UniTask<UnityWebRequest>.Awaiter GetAwaiter(this UnityWebRequestAsyncOperation asyncOperation) => asyncOperation.ToUniTask().GetAwaiter();

        // Steps the enumerator as a coroutine would: at once, then each frame's Update; nested enumerators
        // (yield instructions such as WaitUntil), WaitForSeconds and AsyncOperations are waited for.
        public static UniTask ToUniTask(this IEnumerator enumerator)
        {
            var source = new TaskCompletionSource<bool>();
            var stack = new Stack<IEnumerator>();
            stack.Push(enumerator);
            object waiting = null;
            float resumeTime = 0f;
            Func<bool> step = () =>
            {
                try
                {
                    if ((waiting is AsyncOperation op && !op.isDone) || (waiting is WaitForSeconds && Time.time < resumeTime))
                        return true;
                    waiting = null;
                    while (stack.Count > 0)
                    {
                        var top = stack.Peek();
                        if (!top.MoveNext())
                        {
                            stack.Pop();
                            continue;
                        }
                        var current = top.Current;
                        if (current is IEnumerator nested)
                        {
                            stack.Push(nested);
                            continue;
                        }
                        if (current is WaitForSeconds wait)
                            resumeTime = Time.time + wait.seconds;
                        waiting = current;
                        return true;
                    }
                    source.TrySetResult(true);
                }
                catch (Exception e)
                {
                    source.TrySetException(e);
                }
                return false;
            };
            if (step())
                PlayerLoop.AddUpdate(step);
            return new UniTask(source.Task);
        }

        public static UniTask.Awaiter GetAwaiter<T>(this T enumerator) where T : IEnumerator => enumerator.ToUniTask().GetAwaiter();
    }
}
