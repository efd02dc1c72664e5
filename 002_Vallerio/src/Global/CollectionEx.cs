/*
 * Adds an emptiness test for any sequence, built on LINQ's Any.
 */
using System.Collections.Generic;
using System.Linq;

public static class CollectionEx
{
    /// <summary>
    /// Stops at the first element, so the whole sequence is never read.
    /// </summary>
    public static bool IsEmpty<T>(this IEnumerable<T> collection) => !collection.Any();
}
