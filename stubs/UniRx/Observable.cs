// Stand-in for UniRx: the operators, Subscribe, AddTo and the main-thread scheduler, forwarded to System.Reactive.
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using UniRx.Triggers;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class Observable
    {
        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe)
        {
            return Rx.Create(subscribe);
        }

        // The frame count since subscription (0, 1, 2...), pushed in each frame's Update from the next frame on.
        public static IObservable<long> EveryUpdate()
        {
            return Rx.Create<long>(observer =>
            {
                long count = 0;
                var subscription = new BooleanDisposable();
                Action tick = () =>
                {
                    if (!subscription.IsDisposed)
                        observer.OnNext(count++);
                };
                Host.Update += tick;
                return new CompositeDisposable(subscription, Disposable.Create(() => Host.Update -= tick));
            });
        }

        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source)
        {
            return Rx.DistinctUntilChanged(source);
        }

        public static IObservable<T> ObserveOn<T>(this IObservable<T> source, IScheduler scheduler)
        {
            return Rx.ObserveOn(source, scheduler);
        }

        // The last value, once the source completes.
        public static Task<T> ToTask<T>(this IObservable<T> source)
        {
            return TaskObservableExtensions.ToTask(source);
        }

        // `await observable` gives its last value.
        public static AsyncSubject<T> GetAwaiter<T>(this IObservable<T> source)
        {
            return Rx.GetAwaiter(source);
        }
    }

    public static class ObservableExtensions
    {
        // System.Reactive's System.ObservableExtensions.Subscribe(onNext) wins where `using System;` is also in scope.
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError = null, Action onCompleted = null)
        {
            return source.Subscribe(System.Reactive.Observer.Create(onNext, onError ?? (e => Debug.LogException(e)), onCompleted ?? (() => { })));
        }
    }

    public static class DisposableExtensions
    {
        // Disposed when the component's GameObject is destroyed.
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            if (component == null)
            {
                disposable.Dispose();
                return disposable;
            }
            component.OnDestroyAsObservable().Subscribe(System.Reactive.Observer.Create<Unit>(_ => disposable.Dispose()));
            return disposable;
        }
    }

    public static class Scheduler
    {
        static IScheduler mainThreadIgnoreTimeScale;

        public static IScheduler MainThreadIgnoreTimeScale => mainThreadIgnoreTimeScale ?? (mainThreadIgnoreTimeScale = new MainThreadScheduler());

        // Runs work on the main thread in the frame loop (Host.Update), due times counted in unscaled frame time.
        class MainThreadScheduler : LocalScheduler
        {
            readonly object gate = new object();
            List<Item> items = new List<Item>();

            class Item
            {
                public double remaining;
                public Action run;
                public BooleanDisposable cancel;
            }

            public MainThreadScheduler()
            {
                Host.Update += Run;
            }

            public override IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
            {
                var item = new Item { remaining = dueTime.TotalSeconds, cancel = new BooleanDisposable() };
                item.run = () => action(this, state);
                lock (gate)
                {
                    items.Add(item);
                }
                return item.cancel;
            }

            void Run()
            {
                List<Item> running;
                lock (gate)
                {
                    running = items;
                    items = new List<Item>();
                }
                var keep = new List<Item>();
                foreach (var item in running)
                {
                    if (item.cancel.IsDisposed)
                    {
                        continue;
                    }
                    if (item.remaining > 0)
                    {
                        item.remaining -= Time.unscaledDeltaTime;
                        keep.Add(item);
                        continue;
                    }
                    try
                    {
                        item.run();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
                lock (gate)
                {
                    keep.AddRange(items);
                    items = keep;
                }
            }
        }
    }
}
