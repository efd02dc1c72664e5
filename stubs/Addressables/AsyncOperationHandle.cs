// Stand-in for Unity Addressables (UnityEngine.ResourceManagement.AsyncOperations): operation handles and their status.
using System;
using System.Threading.Tasks;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed
    }

    // One operation; as in Addressables, its Task completes with the default value on failure and the
    // exception is kept in OperationException.
    internal class AsyncOp<TObject>
    {
        internal readonly TaskCompletionSource<TObject> source = new TaskCompletionSource<TObject>();
        internal AsyncOperationStatus status;
        internal TObject result;
        internal Exception exception;

        internal void Complete(TObject value)
        {
            result = value;
            status = AsyncOperationStatus.Succeeded;
            source.TrySetResult(value);
        }

        internal void Fail(Exception e)
        {
            exception = e;
            status = AsyncOperationStatus.Failed;
            Debug.LogError(e.Message);
            source.TrySetResult(default(TObject));
        }
    }

    public struct AsyncOperationHandle<TObject>
    {
        readonly AsyncOp<TObject> op;

        internal AsyncOperationHandle(AsyncOp<TObject> op)
        {
            this.op = op;
        }

        public bool IsDone => op.status != AsyncOperationStatus.None;
        public AsyncOperationStatus Status => op.status;
        public TObject Result => op.result;
        /// <summary>
        /// Jumps from 0 straight to 1 when the operation ends, unlike Addressables, which reports
        /// the progress in between.
        /// </summary>
        public float PercentComplete => IsDone ? 1f : 0f;
        public Exception OperationException => op.exception;
        public Task<TObject> Task => op.source.Task;

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> handle)
        {
            return new AsyncOperationHandle(handle.op);
        }
    }

    /// <summary>
    /// Unlike the Addressables type, this untyped handle exposes none of the operation's status,
    /// result or task.
    /// </summary>
    public struct AsyncOperationHandle
    {
        readonly object op;

        internal AsyncOperationHandle(object op)
        {
            this.op = op;
        }
    }
}
