// Stand-in for UniRx: Unit, ReactiveProperty and ReactiveDictionary (with its change events), on System.Reactive subjects.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UniRx
{
    [Serializable]
    public struct Unit : IEquatable<Unit>
    {
        public static readonly Unit Default = new Unit();

        public bool Equals(Unit other)
        {
            return true;
        }

        public override bool Equals(object obj)
        {
            return obj is Unit;
        }

        public override int GetHashCode()
        {
            return 0;
        }

        public override string ToString()
        {
            return "()";
        }
    }

    // Pushes its current value to each new subscriber, then every value that differs from the last.
    public class ReactiveProperty<T> : IObservable<T>, IDisposable
    {
        T value;
        readonly Subject<T> changed = new Subject<T>();

        public ReactiveProperty() : this(default(T))
        {
        }

        public ReactiveProperty(T initialValue)
        {
            value = initialValue;
        }

        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value))
                {
                    return;
                }
                this.value = value;
                changed.OnNext(value);
            }
        }

        // Sets and notifies even when the value is unchanged.
        public void SetValueAndForceNotify(T value)
        {
            this.value = value;
            changed.OnNext(value);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            // After Dispose this still sends the value, and then the disposed subject throws;
            // UniRx's property instead just completes the new observer.
            observer.OnNext(value);
            return changed.Subscribe(observer);
        }

        public void Dispose()
        {
            changed.OnCompleted();
            changed.Dispose();
        }

        public override string ToString()
        {
            return value == null ? "(null)" : value.ToString();
        }
    }

    public interface IReadOnlyReactiveDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        bool TryGetValue(TKey key, out TValue value);
    }

    public struct DictionaryAddEvent<TKey, TValue>
    {
        public DictionaryAddEvent(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }

        public TKey Key { get; }
        public TValue Value { get; }
    }

    public struct DictionaryRemoveEvent<TKey, TValue>
    {
        public DictionaryRemoveEvent(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }

        public TKey Key { get; }
        public TValue Value { get; }
    }

    public struct DictionaryReplaceEvent<TKey, TValue>
    {
        public DictionaryReplaceEvent(TKey key, TValue oldValue, TValue newValue)
        {
            Key = key;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public TKey Key { get; }
        public TValue OldValue { get; }
        public TValue NewValue { get; }
    }

    // Add, Remove, a replacing indexer set and Clear each raise their event.
    public class ReactiveDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IReadOnlyReactiveDictionary<TKey, TValue>
    {
        readonly Dictionary<TKey, TValue> inner = new Dictionary<TKey, TValue>();
        readonly Subject<DictionaryAddEvent<TKey, TValue>> added = new Subject<DictionaryAddEvent<TKey, TValue>>();
        readonly Subject<DictionaryRemoveEvent<TKey, TValue>> removed = new Subject<DictionaryRemoveEvent<TKey, TValue>>();
        readonly Subject<DictionaryReplaceEvent<TKey, TValue>> replaced = new Subject<DictionaryReplaceEvent<TKey, TValue>>();
        readonly Subject<Unit> reset = new Subject<Unit>();

        public TValue this[TKey key]
        {
            get => inner[key];
            set
            {
                if (inner.TryGetValue(key, out var old))
                {
                    inner[key] = value;
                    replaced.OnNext(new DictionaryReplaceEvent<TKey, TValue>(key, old, value));
                }
                else
                {
                    inner[key] = value;
                    added.OnNext(new DictionaryAddEvent<TKey, TValue>(key, value));
                }
            }
        }

        public IObservable<DictionaryAddEvent<TKey, TValue>> ObserveAdd() => added;
        public IObservable<DictionaryRemoveEvent<TKey, TValue>> ObserveRemove() => removed;
        public IObservable<DictionaryReplaceEvent<TKey, TValue>> ObserveReplace() => replaced;
        public IObservable<Unit> ObserveReset() => reset;

        public ICollection<TKey> Keys => inner.Keys;
        public ICollection<TValue> Values => inner.Values;
        public int Count => inner.Count;
        public bool IsReadOnly => false;

        public void Add(TKey key, TValue value)
        {
            inner.Add(key, value);
            added.OnNext(new DictionaryAddEvent<TKey, TValue>(key, value));
        }

        public bool ContainsKey(TKey key) => inner.ContainsKey(key);

        public bool Remove(TKey key)
        {
            if (!inner.TryGetValue(key, out var old))
                return false;
            inner.Remove(key);
            removed.OnNext(new DictionaryRemoveEvent<TKey, TValue>(key, old));
            return true;
        }

        public bool TryGetValue(TKey key, out TValue value) => inner.TryGetValue(key, out value);

        public void Clear()
        {
            inner.Clear();
            reset.OnNext(Unit.Default);
        }
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => inner.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => inner.GetEnumerator();

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);
        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item) => ((ICollection<KeyValuePair<TKey, TValue>>)inner).Contains(item);
        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int index) => ((ICollection<KeyValuePair<TKey, TValue>>)inner).CopyTo(array, index);
        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item) => ((ICollection<KeyValuePair<TKey, TValue>>)inner).Contains(item) && Remove(item.Key);
    }
}
