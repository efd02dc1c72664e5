using System;

namespace ExtensionUtils
{
    public static class ValueExtensions
    {
        /// <summary>
        /// Whether value is one of values.
        /// </summary>
        public static bool In<T>(this T value, params T[] values)
        {
            return Array.IndexOf(values, value) >= 0;
        }
    }
}
