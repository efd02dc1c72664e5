using System;
using System.Collections.Generic;

namespace VallerioUtils
{
    /// <summary>
    /// Observers of an event, each kept under its owner so that an owner removes all of its own at
    /// once. They are called in the order they were added.
    /// </summary>
    public abstract class EventObservers<TAction> where TAction : Delegate
    {
        private readonly List<KeyValuePair<object, TAction>> observers = new List<KeyValuePair<object, TAction>>();

        public void AddObserver(object owner, TAction observer)
        {
            observers.Add(new KeyValuePair<object, TAction>(owner, observer));
        }

        public void RemoveAllObserver(object owner)
        {
            observers.RemoveAll(o => ReferenceEquals(o.Key, owner));
        }

        // Observers added or removed while the event is delivered take effect from the next delivery.
        protected void Notify(Action<TAction> call)
        {
            foreach (var observer in observers.ToArray())
                call(observer.Value);
        }
    }

    /// <summary>
    /// A value that tells its observers each time it is set. Post and DirectInvoke both set the value
    /// and call every observer at once, even with the value it already had; IsNew tells whether the
    /// value set last differs from the one before it. A new observer is not called with the current
    /// value.
    /// </summary>
    public class Event<T> : EventObservers<Action<T>>
    {
        public T Value { get; private set; }
        public bool IsNew { get; private set; }

        public Event()
        {
        }

        public Event(T value)
        {
            Value = value;
        }

        public void Post(T value)
        {
            IsNew = !EqualityComparer<T>.Default.Equals(Value, value);
            Value = value;
            Notify(observer => observer(value));
        }

        public void DirectInvoke(T value) => Post(value);
    }

    /// <summary>
    /// Event&lt;T&gt; with two values, Value and Second.
    /// </summary>
    public class Event<T1, T2> : EventObservers<Action<T1, T2>>
    {
        public T1 Value { get; private set; }
        public T2 Second { get; private set; }
        public bool IsNew { get; private set; }

        public Event()
        {
        }

        public Event(T1 value, T2 second)
        {
            Value = value;
            Second = second;
        }

        public void Post(T1 value, T2 second)
        {
            IsNew = !EqualityComparer<T1>.Default.Equals(Value, value) || !EqualityComparer<T2>.Default.Equals(Second, second);
            Value = value;
            Second = second;
            Notify(observer => observer(value, second));
        }

        public void DirectInvoke(T1 value, T2 second) => Post(value, second);
    }

    /// <summary>
    /// Observers of three values (DebugDrawer's draw requests).
    /// </summary>
    public class Event<T1, T2, T3> : EventObservers<Action<T1, T2, T3>>
    {
    }

    /// <summary>
    /// The Event held by the brokers' shared switches (IsPlayAnimation, IsPlayPreview,
    /// IsWorldInputEnabled); it delivers the same way.
    /// </summary>
    public class LiveEvent<T> : Event<T>
    {
        public LiveEvent()
        {
        }

        public LiveEvent(T value) : base(value)
        {
        }
    }
}
