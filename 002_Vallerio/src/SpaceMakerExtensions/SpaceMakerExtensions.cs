using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace SpaceMakerExtensions
{
    public static class CompoenntExtensions
    {
        /// <summary>
        /// The object's T, added first when it has none.
        /// </summary>
        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            return gameObject.TryGetOrAddComponent<T>();
        }

        /// <summary>
        /// The T on the component's object, added first when it has none.
        /// </summary>
        public static T GetOrAddComponent<T>(this Component component) where T : Component
        {
            return component.gameObject.GetOrAddComponent<T>();
        }
    }

    public static class TransformExtensions
    {
        /// <summary>
        /// The T components of the direct children, in child order; inactive children only with
        /// includeInactive.
        /// </summary>
        public static List<T> GetComponentsInDirectChildren<T>(this Transform transform, bool includeInactive = false)
        {
            var result = new List<T>();
            foreach (Transform child in transform)
            {
                if (includeInactive || child.gameObject.activeInHierarchy)
                    result.AddRange(child.GetComponents<T>());
            }
            return result;
        }
    }

    public static class EnumExtensions
    {
        /// <summary>
        /// The T attribute on the enum member; null when it has none.
        /// </summary>
        public static T GetAttribute<T>(this Enum value) where T : Attribute
        {
            return value.GetType().GetField(value.ToString())?.GetCustomAttribute<T>();
        }
    }
}
