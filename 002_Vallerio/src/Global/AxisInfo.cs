using UnityEngine;

/// <summary>
/// The three axis directions a gizmo works along: the target's own axes in Space.Self, the world
/// axes in Space.World.
/// </summary>
public struct AxisInfo
{
    public Vector3 dirX;
    public Vector3 dirY;
    public Vector3 dirZ;

    public void Set(Transform target, ref Vector3 pivot, Space space)
    {
        bool local = space == Space.Self;
        dirX = local ? target.right : Vector3.right;
        dirY = local ? target.up : Vector3.up;
        dirZ = local ? target.forward : Vector3.forward;
    }
}
