using UnityEngine;

public static class Vector3Ex
{
    /// <summary>
    /// n divided by each component; with n = 1 the inverse of a scale.
    /// </summary>
    public static Vector3 Divide(this Vector3 v, float n = 1f)
    {
        return new Vector3(n / v.x, n / v.y, n / v.z);
    }

    /// <summary>
    /// The length of v along direction (the dot product; with normalize the direction counts as a
    /// unit vector whatever its length).
    /// </summary>
    public static float MagnitudeInDirection(Vector3 v, Vector3 direction, bool normalize = true)
    {
        if (normalize)
            direction = direction.normalized;
        return Vector3.Dot(v, direction);
    }

    /// <summary>
    /// Copy of v with the given components replaced; a component left out (null) is kept.
    /// </summary>
    public static Vector3 ToApply(this Vector3 v, float? x = null, float? y = null, float? z = null)
    {
        return new Vector3(x ?? v.x, y ?? v.y, z ?? v.z);
    }
}
