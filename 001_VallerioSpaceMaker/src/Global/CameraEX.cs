using UnityEngine;

/// <summary>
/// Size of a perspective camera's view at a distance in front of it.
/// </summary>
public static class CameraEX
{
    public static float FrustumHeight(this Camera camera, float distance = 1f)
    {
        return 2f * distance * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
    }

    public static float FrustumWidth(this Camera camera, float distance = 1f)
    {
        return FrustumHeight(camera, distance) * camera.aspect;
    }
}
