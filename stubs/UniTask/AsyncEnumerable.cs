// Stand-in for UniTask (Cysharp.Threading.Tasks, .Linq): async enumerables for `await foreach`.
using System.Collections.Generic;
using System.Threading;

namespace Cysharp.Threading.Tasks
{
    public interface IUniTaskAsyncDisposable
    {
        UniTask DisposeAsync();
    }

    public interface IUniTaskAsyncEnumerator<out T> : IUniTaskAsyncDisposable
    {
        T Current { get; }

        UniTask<bool> MoveNextAsync();
    }

    public interface IUniTaskAsyncEnumerable<out T>
    {
        IUniTaskAsyncEnumerator<T> GetAsyncEnumerator(CancellationToken cancellationToken = default);
    }
}

namespace Cysharp.Threading.Tasks.Linq
{
    public static class UniTaskAsyncEnumerable
    {
        /// <summary>
        /// A null source is not checked here, so it fails with a NullReferenceException only when
        /// GetAsyncEnumerator calls source.GetEnumerator; UniTask checks the argument at this call
        /// and throws ArgumentNullException.
        /// </summary>
        public static IUniTaskAsyncEnumerable<T> ToUniTaskAsyncEnumerable<T>(this IEnumerable<T> source)
        {
            return new FromEnumerable<T>(source);
        }

        class FromEnumerable<T> : IUniTaskAsyncEnumerable<T>
        {
            readonly IEnumerable<T> source;

            public FromEnumerable(IEnumerable<T> source)
            {
                this.source = source;
            }

            public IUniTaskAsyncEnumerator<T> GetAsyncEnumerator(CancellationToken cancellationToken = default)
            {
                return new Enumerator(source.GetEnumerator(), cancellationToken);
            }

            class Enumerator : IUniTaskAsyncEnumerator<T>
            {
                readonly IEnumerator<T> inner;
                readonly CancellationToken cancellationToken;

                public Enumerator(IEnumerator<T> inner, CancellationToken cancellationToken)
                {
                    this.inner = inner;
                    this.cancellationToken = cancellationToken;
                }

                public T Current => inner.Current;

                public UniTask<bool> MoveNextAsync()
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    return new UniTask<bool>(inner.MoveNext());
                }

                public UniTask DisposeAsync()
                {
                    inner.Dispose();
                    return new UniTask(null);
                }
            }
        }
    }
}
