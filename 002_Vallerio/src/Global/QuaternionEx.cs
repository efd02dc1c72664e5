using UnityEngine;

public static class QuaternionEx
{
    /// <summary>
    /// The forward direction (+Z) of the rotation.
    /// </summary>
    public static Vector3 Forward(Quaternion rotation) => rotation * Vector3.forward;
}
