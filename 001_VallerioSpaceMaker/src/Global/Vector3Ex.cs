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
}
