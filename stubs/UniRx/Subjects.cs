// Stand-in for UniRx: Subject and BehaviorSubject, forwarded to System.Reactive's subjects.
using System;
using Rx = System.Reactive.Subjects;

namespace UniRx
{
    /// <summary>
    /// Unlike UniRx's Subject and BehaviorSubject, which implement UniRx's ISubject&lt;T&gt;, these
    /// stubs implement only IObserver&lt;T&gt;, IObservable&lt;T&gt; and IDisposable.
    /// </summary>
    public sealed class Subject<T> : IObserver<T>, IObservable<T>, IDisposable
    {
        readonly Rx.Subject<T> inner = new Rx.Subject<T>();

        public bool HasObservers => inner.HasObservers;
        public void OnNext(T value) => inner.OnNext(value);
        public void OnError(Exception error) => inner.OnError(error);
        public void OnCompleted() => inner.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
        public void Dispose() => inner.Dispose();
    }

    // Pushes its current value to each new subscriber.
    public sealed class BehaviorSubject<T> : IObserver<T>, IObservable<T>, IDisposable
    {
        readonly Rx.BehaviorSubject<T> inner;

        public BehaviorSubject(T defaultValue) => inner = new Rx.BehaviorSubject<T>(defaultValue);

        public T Value => inner.Value;
        public bool HasObservers => inner.HasObservers;
        public void OnNext(T value) => inner.OnNext(value);
        public void OnError(Exception error) => inner.OnError(error);
        public void OnCompleted() => inner.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
        public void Dispose() => inner.Dispose();
    }
}
