// Stand-in for UniRx: the operators (frame-timed ones on the Host loop), Subscribe, AddTo, UnityEvent/Graphic observables and the main-thread scheduler, forwarded to System.Reactive.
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

        public static IObservable<T> Merge<T>(params IObservable<T>[] sources) => Rx.Merge(sources);
        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) => Rx.Select(source, selector);
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
        public static IObservable<T> Skip<T>(this IObservable<T> source, int count) => Rx.Skip(source, count);

        // Hides the source's identity (a subject or property) behind a plain observable.
        public static IObservable<T> AsObservable<T>(this IObservable<T> source) => Rx.AsObservable(source);

        // The latest value, once frameCount frames have passed without a newer one (counted in Host.Update).
        public static IObservable<T> ThrottleFrame<T>(this IObservable<T> source, int frameCount)
        {
            return Rx.Create<T>(observer =>
            {
                T latest = default(T);
                int remaining = -1;
                Action tick = () =>
                {
                    if (remaining > 0 && --remaining == 0)
                    {
                        remaining = -1;
                        observer.OnNext(latest);
                    }
                };
                Host.Update += tick;
                var subscription = source.Subscribe(System.Reactive.Observer.Create<T>(x =>
                {
                    latest = x;
                    remaining = frameCount;
                }, observer.OnError, observer.OnCompleted));
                return new CompositeDisposable(subscription, Disposable.Create(() => Host.Update -= tick));
            });
        }

        // Values are delivered in the frame loop's Update on the main thread.
        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source) => Rx.ObserveOn(source, Scheduler.MainThreadIgnoreTimeScale);

        // The selected value at once, then whenever it differs at a frame's Update; completes when the object is destroyed.
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector) where TSource : class
        {
            return Rx.Create<TProperty>(observer =>
            {
                // The source is captured strongly here, so for a plain (non-Unity) object the
                // stream never completes; UniRx holds such an object weakly and completes once it
                // is garbage-collected.
                var last = propertySelector(source);
                observer.OnNext(last);
                Action tick = null;
                tick = () =>
                {
                    if (source is UnityEngine.Object o && o == null)
                    {
                        Host.Update -= tick;
                        observer.OnCompleted();
                        return;
                    }
                    var current = propertySelector(source);
                    if (!EqualityComparer<TProperty>.Default.Equals(current, last))
                    {
                        last = current;
                        observer.OnNext(current);
                    }
                };
                Host.Update += tick;
                return Disposable.Create(() => Host.Update -= tick);
            });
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
        // System.Reactive's System.ObservableExtensions.Subscribe wins where `using System;` is also in scope
        // (the unused optional `_` keeps it the better match for a call with all three callbacks).
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError = null, Action onCompleted = null, bool _ = false)
        {
            // An error with no onError handler is only logged here, whereas UniRx's default
            // handler rethrows it.
            return source.Subscribe(System.Reactive.Observer.Create(onNext, onError ?? (e => Debug.LogException(e)), onCompleted ?? (() => { })));
        }
    }

    public static class UnityEventExtensions
    {
        public static IObservable<Unit> AsObservable(this UnityEngine.Events.UnityEvent unityEvent)
        {
            return Rx.Create<Unit>(observer =>
            {
                UnityEngine.Events.UnityAction call = () => observer.OnNext(Unit.Default);
                unityEvent.AddListener(call);
                return Disposable.Create(() => unityEvent.RemoveListener(call));
            });
        }

        public static IObservable<T> AsObservable<T>(this UnityEngine.Events.UnityEvent<T> unityEvent)
        {
            return Rx.Create<T>(observer =>
            {
                UnityEngine.Events.UnityAction<T> call = observer.OnNext;
                unityEvent.AddListener(call);
                return Disposable.Create(() => unityEvent.RemoveListener(call));
            });
        }
    }

    public static class UnityGraphicExtensions
    {
        // Each time the graphic's vertices are marked dirty (its colour, text, size... changed).
        public static IObservable<Unit> DirtyVerticesCallbackAsObservable(this UnityEngine.UI.Graphic graphic)
        {
            return Rx.Create<Unit>(observer =>
            {
                UnityEngine.Events.UnityAction call = () => observer.OnNext(Unit.Default);
                graphic.RegisterDirtyVerticesCallback(call);
                return Disposable.Create(() => graphic.UnregisterDirtyVerticesCallback(call));
            });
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

        // Disposed when the GameObject is destroyed.
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            return disposable.AddTo(gameObject == null ? null : gameObject.transform);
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
