// Stand-in for UnityEngine.Pool (Unity engine core): pooled collections handed out cleared.
using System;
using System.Collections.Generic;

namespace UnityEngine.Pool
{
    public struct PooledObject<T> : IDisposable where T : class
    {
        private readonly T m_ToReturn;
        private readonly Action<T> m_Release;

        internal PooledObject(T value, Action<T> release)
        {
            m_ToReturn = value;
            m_Release = release;
        }

        void IDisposable.Dispose() => m_Release(m_ToReturn);
    }

    public class CollectionPool<TCollection, TItem> where TCollection : class, ICollection<TItem>, new()
    {
        private static readonly Stack<TCollection> s_Pool = new Stack<TCollection>();

        public static TCollection Get()
        {
            lock (s_Pool)
            {
                return s_Pool.Count > 0 ? s_Pool.Pop() : new TCollection();
            }
        }

        public static PooledObject<TCollection> Get(out TCollection value)
        {
            value = Get();
            return new PooledObject<TCollection>(value, Release);
        }

        /// <summary>
        /// Unity checks for a double release before clearing and drops items beyond 10000; this
        /// stub clears first, keeps every item and locks the stack.
        /// </summary>
        public static void Release(TCollection toRelease)
        {
            toRelease.Clear();
            lock (s_Pool)
            {
                if (s_Pool.Contains(toRelease))
                {
                    throw new InvalidOperationException("Trying to release an object that has already been released to the pool.");
                }
                s_Pool.Push(toRelease);
            }
        }
    }

    public class ListPool<T> : CollectionPool<List<T>, T>
    {
    }
}
