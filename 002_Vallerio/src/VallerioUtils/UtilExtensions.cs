using System.Collections.Generic;
using UnityEngine;

namespace VallerioUtils
{
    public static class UtilExtensions
    {
        /// <summary>
        /// The value under key as a T; default when the key is missing or holds another type.
        /// </summary>
        public static T GetTypedValue<T>(this IDictionary<string, object> dictionary, string key)
        {
            return dictionary.TryGetValue(key, out var value) && value is T typed ? typed : default;
        }

        /// <summary>
        /// The T components of the direct children, inactive ones too, in child order; with
        /// includeSelf this transform's own come first.
        /// </summary>
        public static List<T> GetComponentsInDirectChildren<T>(this Transform transform, bool includeSelf = false)
        {
            var result = new List<T>();
            if (includeSelf)
                result.AddRange(transform.GetComponents<T>());
            foreach (Transform child in transform)
                result.AddRange(child.GetComponents<T>());
            return result;
        }
    }
}
