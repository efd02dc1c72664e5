using System.Collections;
using System.Collections.Generic;

namespace VallerioUtils
{
    /// <summary>
    /// An item that knows the object holding it.
    /// </summary>
    public interface IParentRef<T>
    {
        T Parent { get; set; }
    }

    /// <summary>
    /// Child list that sets each added child's Parent to its owner, so a tree filled by the XML
    /// deserializer (which only calls Add) knows its parents.
    /// </summary>
    public class ListOfParentRef<TParent, TChild> : IEnumerable<TChild> where TChild : IParentRef<TParent>
    {
        private readonly TParent owner;
        private readonly List<TChild> items = new List<TChild>();

        public ListOfParentRef(TParent owner)
        {
            this.owner = owner;
        }

        public int Count => items.Count;

        public TChild this[int index] => items[index];

        public void Add(TChild child)
        {
            child.Parent = owner;
            items.Add(child);
        }

        public IEnumerator<TChild> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
