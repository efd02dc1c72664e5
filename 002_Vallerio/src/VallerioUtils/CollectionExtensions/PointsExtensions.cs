using System.Collections.Generic;
using UnityEngine;

namespace VallerioUtils.CollectionExtensions
{
    public static class PointsExtensions
    {
        /// <summary>
        /// The mean of the points (the centre of a polygon's corners).
        /// </summary>
        public static Vector2 ToCenter(this List<Vector2> points)
        {
            var sum = Vector2.zero;
            foreach (var p in points)
                sum += p;
            return sum / points.Count;
        }
    }
}
