using UnityEngine;

/// <summary>
/// How two lines given by two points each meet.
/// </summary>
public enum CrossType
{
    /// <summary>Parallel or coincident: no single crossing point.</summary>
    Parallel,
    /// <summary>The infinite lines cross, but outside at least one of the segments.</summary>
    IntersectLine,
    /// <summary>The segments themselves cross (end points included).</summary>
    IntersectPoint,
}

/// <summary>
/// 2D geometry helpers for the figure meshes. Angles are in radians and turn counter-clockwise.
/// </summary>
public static class Vector2Ex
{
    /// <summary>
    /// Point turned about pivot by radians, counter-clockwise; point itself is not changed.
    /// </summary>
    public static Vector2 Rotate(ref this Vector2 point, Vector2 pivot, float radians)
    {
        float cos = Mathf.Cos(radians);
        float sin = Mathf.Sin(radians);
        float x = point.x - pivot.x;
        float y = point.y - pivot.y;
        return new Vector2(pivot.x + x * cos - y * sin, pivot.y + x * sin + y * cos);
    }

    /// <summary>
    /// Point at angle radians on the ellipse around center with radii rx and ry.
    /// </summary>
    public static Vector2 Rotate(this Vector2 center, float rx, float ry, float radians)
    {
        return new Vector2(center.x + rx * Mathf.Cos(radians), center.y + ry * Mathf.Sin(radians));
    }

    public static CrossType IntersectPoint(ref Vector2 result, Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2)
    {
        return IntersectPoint(ref result, ref a1, ref a2, ref b1, ref b2);
    }

    /// <summary>
    /// Crossing of line a1-a2 with line b1-b2. Unless the lines are parallel, result gets the
    /// crossing of the infinite lines; the return value tells whether it lies on both segments.
    /// </summary>
    public static CrossType IntersectPoint(ref Vector2 result, ref Vector2 a1, ref Vector2 a2, ref Vector2 b1, ref Vector2 b2)
    {
        Vector2 a = a2 - a1;
        Vector2 b = b2 - b1;
        float denominator = a.x * b.y - a.y * b.x;
        if (denominator == 0f)
        {
            return CrossType.Parallel;
        }

        Vector2 c = b1 - a1;
        float t = (c.x * b.y - c.y * b.x) / denominator;
        float u = (c.x * a.y - c.y * a.x) / denominator;
        result = a1 + a * t;
        return t >= 0f && t <= 1f && u >= 0f && u <= 1f ? CrossType.IntersectPoint : CrossType.IntersectLine;
    }

    /// <summary>
    /// Crossings of the infinite line p1-p2 with the circle; intersection1 is the one met first
    /// going from p1 towards p2. False when the line misses the circle.
    /// </summary>
    public static bool FindLineCircleIntersection(Vector2 center, float radius, Vector2 p1, Vector2 p2, out Vector2 intersection1, out Vector2 intersection2)
    {
        Vector2 d = p2 - p1;
        Vector2 f = p1 - center;
        float a = Vector2.Dot(d, d);
        float b = 2f * Vector2.Dot(f, d);
        float c = Vector2.Dot(f, f) - radius * radius;
        float discriminant = b * b - 4f * a * c;
        if (a == 0f || discriminant < 0f)
        {
            intersection1 = Vector2.zero;
            intersection2 = Vector2.zero;
            return false;
        }

        float root = Mathf.Sqrt(discriminant);
        intersection1 = p1 + d * ((-b - root) / (2f * a));
        intersection2 = p1 + d * ((-b + root) / (2f * a));
        return true;
    }

    /// <summary>
    /// The pair ordered so that x &lt;= y.
    /// </summary>
    public static Vector2 AscendingSwap(Vector2 v)
    {
        return v.x <= v.y ? v : new Vector2(v.y, v.x);
    }

    public static Vector2 Abs(Vector2 v)
    {
        return new Vector2(Mathf.Abs(v.x), Mathf.Abs(v.y));
    }

    /// <summary>
    /// Point at height y on the line through p along direction; p when the line is horizontal.
    /// </summary>
    public static Vector2 FindVectorForY(this Vector2 p, Vector2 direction, float y)
    {
        if (direction.y == 0f)
        {
            return p;
        }
        return new Vector2(p.x + direction.x * (y - p.y) / direction.y, y);
    }

    /// <summary>
    /// Copy of v with the given components replaced; a component left out is kept.
    /// </summary>
    public static Vector2 Apply(this Vector2 v, float? x = null, float? y = null)
    {
        return new Vector2(x ?? v.x, y ?? v.y);
    }

    /// <summary>
    /// Midpoint of a and b.
    /// </summary>
    public static Vector2 ToCenter(this Vector2 a, Vector2 b)
    {
        return (a + b) * 0.5f;
    }

    /// <summary>
    /// Z rotation in degrees that turns the up axis to point from 'to' towards 'from', e.g. for
    /// an arrow whose tip is at 'from': (0,1) to (0,0) gives 0, (1,0) to (0,0) gives -90.
    /// </summary>
    public static float AngleTo(this Vector2 from, Vector2 to)
    {
        return Mathf.Atan2(to.x - from.x, from.y - to.y) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Whether a, b, c turn counter-clockwise (a left turn at b); false for clockwise or collinear.
    /// </summary>
    public static bool CCW(this Vector2 a, Vector2 b, Vector2 c)
    {
        return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x) > 0f;
    }
}
