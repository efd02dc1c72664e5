/*
 * Maps a gizmo mode and axis to the vectors and planes a transform gizmo uses. GetAxisDir gives a
 * handle's direction either from the target transform's own axes or as a fixed world axis. The
 * GetLocalDirOf methods return fixed model-space directions for the arrow, pole and handle meshes.
 * GetPlane and GetCrossPlane build two planes through transform.position whose normals are
 * perpendicular to each other for the same arguments, fallbacks included, so a change to one table
 * must be matched in the other. All methods are static and stateless, and unmatched combinations
 * fall through to a fixed default instead of throwing.
 */
using UnityEngine;

namespace Vallerio.SpaceMaker
{
    public class GizmoUtil
    {
        /// <summary>
        /// Returns one of the target's local axes as a world-space unit vector read from the
        /// transform. Z maps to -forward for Position and Rotation but to +forward for Scale, so a
        /// Z handle points opposite ways in those modes. Any other type, such as GizmoType.Select,
        /// or an unmatched axis leaves the switch and falls back to transform.right.
        /// </summary>
        public static Vector3 GetAxisDir(GizmoType type, GizmoAxis gizmoAxis, Transform transform)
        {
            switch (type)
            {
                case GizmoType.Position:
                    if (gizmoAxis == GizmoAxis.X_AXIS)
                    {
                        return transform.right;
                    }
                    else if (gizmoAxis == GizmoAxis.Y_AXIS)
                    {
                        return transform.up;
                    }
                    else if (gizmoAxis == GizmoAxis.Z_AXIS)
                    {
                        return -transform.forward;
                    }
                    // An axis value that matches none of the three tests breaks out here and ends
                    // at the transform.right fallback below.
                    break;

                case GizmoType.Scale:
                    if (gizmoAxis == GizmoAxis.X_AXIS)
                    {
                        return transform.right;
                    }
                    else if (gizmoAxis == GizmoAxis.Y_AXIS)
                    {
                        return transform.up;
                    }
                    else if (gizmoAxis == GizmoAxis.Z_AXIS)
                    {
                        return transform.forward;
                    }
                    break;

                // Same mapping as Position, with Z again as -forward.
                case GizmoType.Rotation:
                    if (gizmoAxis == GizmoAxis.X_AXIS)
                    {
                        return transform.right;
                    }
                    else if (gizmoAxis == GizmoAxis.Y_AXIS)
                    {
                        return transform.up;
                    }
                    else if (gizmoAxis == GizmoAxis.Z_AXIS)
                    {
                        return -transform.forward;
                    }
                    break;

                default:
                    break;
            }

            // The fallback is never zero, so a caller cannot tell it apart from a real X result.
            return transform.right;
        }

        /// <summary>
        /// world Dir
        /// </summary>
        public static Vector3 GetAxisDir(GizmoAxis gizmoAxis)
        {
            // Ignores the target's rotation, so X, Y and Z give (1,0,0), (0,1,0) and (0,0,1). Any
            // other value yields Vector3.zero, which has no direction and cannot serve as a plane
            // normal.
            switch (gizmoAxis)
            {
                case GizmoAxis.X_AXIS:
                    return new Vector3(1, 0, 0);
                case GizmoAxis.Y_AXIS:
                    return new Vector3(0, 1, 0);
                case GizmoAxis.Z_AXIS:
                    return new Vector3(0, 0, 1);
            }

            return Vector3.zero;
        }

        /// <summary>
        /// 처음 생성 되었을때, z가 아니고 xyz중 하나가 0인 방향. (Gizmo/Arrow가 바라보는 방향 기준)
        /// -> 방향 backup
        /// </summary>
        public static Vector3 GetLocalDirOfArrowModel(GizmoType type, GizmoAxis gizmoAxis)
        {
            // Fixed model-space directions per type and axis, independent of any transform, and
            // they differ from what GetAxisDir returns: the Position X arrow gives -Vector3.right
            // while the Position Z arrow gives Vector3.up. Unmatched types, including Select, and
            // unmatched axes return Vector3.zero.
            switch (type)
            {
                case GizmoType.Position:
                    if (gizmoAxis == GizmoAxis.X_AXIS)
                    {
                        return -Vector3.right;
                    }
                    else if (gizmoAxis == GizmoAxis.Y_AXIS)
                    {
                        return Vector3.up;
                    }
                    else if (gizmoAxis == GizmoAxis.Z_AXIS)
                    {
                        // Y and Z share Vector3.up in the Position branch, so this value alone
                        // does not identify the axis.
                        return Vector3.up;
                    }
                    break;
                // The Scale X and Z arrows both return Vector3.forward.
                case GizmoType.Scale:
                    if (gizmoAxis == GizmoAxis.X_AXIS)
                    {
                        return Vector3.forward;
                    }
                    else if (gizmoAxis == GizmoAxis.Y_AXIS)
                    {
                        return Vector3.up;
                    }
                    else if (gizmoAxis == GizmoAxis.Z_AXIS)
                    {
                        return Vector3.forward;
                    }
                    break;
                case GizmoType.Rotation:
                    if (gizmoAxis == GizmoAxis.X_AXIS)
                    {
                        return Vector3.right;
                    }
                    else if (gizmoAxis == GizmoAxis.Y_AXIS)
                    {
                        return Vector3.forward;
                    }
                    else if (gizmoAxis == GizmoAxis.Z_AXIS)
                    {
                        return Vector3.up;
                    }
                    break;
                default:
                    break;
            }

            return Vector3.zero;
        }

        /// <summary>
        /// Same idea for the pole mesh. Every Position axis returns Vector3.up, and Scale gives up,
        /// forward and -right for X, Y and Z. Rotation has no branch, so like any other type it
        /// falls through to Vector3.zero.
        /// </summary>
        public static Vector3 GetLocalDirOfPoleModel(GizmoType type, GizmoAxis gizmoAxis)
        {
            switch (type)
            {
                case GizmoType.Position:
                    if (gizmoAxis == GizmoAxis.X_AXIS)
                    {
                        return Vector3.up;
                    }
                    else if (gizmoAxis == GizmoAxis.Y_AXIS)
                    {
                        return Vector3.up;
                    }
                    else if (gizmoAxis == GizmoAxis.Z_AXIS)
                    {
                        return Vector3.up;
                    }
                    break;

                case GizmoType.Scale:
                    if (gizmoAxis == GizmoAxis.X_AXIS)
                    {
                        return Vector3.up;
                    }
                    else if (gizmoAxis == GizmoAxis.Y_AXIS)
                    {
                        return Vector3.forward;
                    }
                    else if (gizmoAxis == GizmoAxis.Z_AXIS)
                    {
                        return -Vector3.right;
                    }
                    break;

                default:

                    break;
            }

            return Vector3.zero;
        }

        /// <summary>
        /// Both parameters are ignored, so every type and axis returns Vector3.forward.
        /// </summary>
        public static Vector3 GetLocalDirOfHandleModel(GizmoType type, GizmoAxis gizmoAxis)
        {
            return Vector3.forward;
        }

        /// <summary>
        /// Builds a plane through transform.position whose normal is the transform's right, up or
        /// -forward; Unity's Plane normalizes that normal and stores distance as -dot(normal,
        /// position). A type outside Position, Scale and Rotation, or an unmatched plane value,
        /// returns the plane with normal up.
        /// </summary>
        public static Plane GetPlane(GizmoType type, GizmoAxis gizmoAxis, PlaneAxis planeAxis, Transform transform)
        {
            switch (type)
            {
                case GizmoType.Position:
                    // In the Position branch every normal is perpendicular to GetAxisDir's result
                    // for the same axis, so the plane always contains the handle's axis line
                    // through the pivot. Three pairs therefore do not use the normal perpendicular
                    // to the named plane: X with YZ, Y with XZ and Z with XY. Example: an
                    // unrotated transform at (2,0,0), Position X with YZ, gives normal (0,1,0) and
                    // distance 0, the plane y = 0 containing the X axis line.
                    if (gizmoAxis == GizmoAxis.X_AXIS && planeAxis == PlaneAxis.XZ)
                    {
                        return new Plane(transform.up, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.X_AXIS && planeAxis == PlaneAxis.XY)
                    {
                        return new Plane(-transform.forward, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.X_AXIS && planeAxis == PlaneAxis.YZ)
                    {
                        return new Plane(transform.up, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.Y_AXIS && planeAxis == PlaneAxis.XY)
                    {
                        return new Plane(-transform.forward, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.Y_AXIS && planeAxis == PlaneAxis.YZ)
                    {
                        return new Plane(transform.right, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.Y_AXIS && planeAxis == PlaneAxis.XZ)
                    {
                        return new Plane(transform.right, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.Z_AXIS && planeAxis == PlaneAxis.XZ)
                    {
                        return new Plane(transform.up, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.Z_AXIS && planeAxis == PlaneAxis.YZ)
                    {
                        return new Plane(transform.right, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.Z_AXIS && planeAxis == PlaneAxis.XY)
                    {
                        return new Plane(transform.up, transform.position);
                    }
                    break;
                // Scale uses the plane-perpendicular normal (XZ up, YZ right, XY -forward) for
                // every pair except Z with XY, which returns up. Unlike Position, X with YZ and Y
                // with XZ give normals parallel to the handle's own axis, so those planes do not
                // contain it.
                case GizmoType.Scale:
                    if (gizmoAxis == GizmoAxis.X_AXIS && planeAxis == PlaneAxis.XZ)
                    {
                        return new Plane(transform.up, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.X_AXIS && planeAxis == PlaneAxis.XY)
                    {
                        return new Plane(-transform.forward, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.X_AXIS && planeAxis == PlaneAxis.YZ)
                    {
                        return new Plane(transform.right, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.Y_AXIS && planeAxis == PlaneAxis.XY)
                    {
                        return new Plane(-transform.forward, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.Y_AXIS && planeAxis == PlaneAxis.YZ)
                    {
                        return new Plane(transform.right, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.Y_AXIS && planeAxis == PlaneAxis.XZ)
                    {
                        return new Plane(transform.up, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.Z_AXIS && planeAxis == PlaneAxis.XZ)
                    {
                        return new Plane(transform.up, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.Z_AXIS && planeAxis == PlaneAxis.YZ)
                    {
                        return new Plane(transform.right, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.Z_AXIS && planeAxis == PlaneAxis.XY)
                    {
                        return new Plane(transform.up, transform.position);
                    }
                    break;
                // Rotation follows XZ to up, YZ to right and XY to -forward for all nine pairs, so
                // the axis argument never changes the result here.
                case GizmoType.Rotation:
                    if (gizmoAxis == GizmoAxis.X_AXIS && planeAxis == PlaneAxis.XZ)
                    {
                        return new Plane(transform.up, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.X_AXIS && planeAxis == PlaneAxis.XY)
                    {
                        return new Plane(-transform.forward, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.X_AXIS && planeAxis == PlaneAxis.YZ)
                    {
                        return new Plane(transform.right, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.Y_AXIS && planeAxis == PlaneAxis.XY)
                    {
                        return new Plane(-transform.forward, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.Y_AXIS && planeAxis == PlaneAxis.YZ)
                    {
                        return new Plane(transform.right, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.Y_AXIS && planeAxis == PlaneAxis.XZ)
                    {
                        return new Plane(transform.up, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.Z_AXIS && planeAxis == PlaneAxis.XZ)
                    {
                        return new Plane(transform.up, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.Z_AXIS && planeAxis == PlaneAxis.YZ)
                    {
                        return new Plane(transform.right, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.Z_AXIS && planeAxis == PlaneAxis.XY)
                    {
                        return new Plane(-transform.forward, transform.position);
                    }
                    break;
            }

            // GetCrossPlane's fallback uses -forward, so the two fallback planes are also
            // perpendicular.
            return new Plane(transform.up, transform.position);
        }

        /// <summary>
        /// Returns a second plane through transform.position whose normal is perpendicular to
        /// GetPlane's normal for the same arguments, in every branch and the fallback, so the two
        /// planes always meet in a line through the pivot. For Position the normal is also
        /// perpendicular to GetAxisDir, so that line is the handle's own axis. Example: Position X
        /// with XZ pairs GetPlane's up with -forward here, and both planes contain transform.right.
        /// </summary>
        public static Plane GetCrossPlane(GizmoType type, GizmoAxis gizmoAxis, PlaneAxis planeAxis, Transform transform)
        {
            switch (type)
            {
                case GizmoType.Position:
                    if (gizmoAxis == GizmoAxis.X_AXIS && planeAxis == PlaneAxis.XZ)
                    {
                        return new Plane(-transform.forward, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.X_AXIS && planeAxis == PlaneAxis.XY)
                    {
                        return new Plane(transform.up, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.X_AXIS && planeAxis == PlaneAxis.YZ)
                    {
                        return new Plane(-transform.forward, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.Y_AXIS && planeAxis == PlaneAxis.XY)
                    {
                        return new Plane(transform.right, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.Y_AXIS && planeAxis == PlaneAxis.YZ)
                    {
                        return new Plane(-transform.forward, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.Y_AXIS && planeAxis == PlaneAxis.XZ)
                    {
                        return new Plane(-transform.forward, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.Z_AXIS && planeAxis == PlaneAxis.XZ)
                    {
                        return new Plane(transform.right, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.Z_AXIS && planeAxis == PlaneAxis.YZ)
                    {
                        return new Plane(transform.up, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.Z_AXIS && planeAxis == PlaneAxis.XY)
                    {
                        return new Plane(transform.right, transform.position);
                    }
                    break;
                // Scale differs from Position only for Y with XZ, which returns right instead of
                // -forward; right is still perpendicular to GetPlane's up for that pair.
                case GizmoType.Scale:
                    if (gizmoAxis == GizmoAxis.X_AXIS && planeAxis == PlaneAxis.XZ)
                    {
                        return new Plane(-transform.forward, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.X_AXIS && planeAxis == PlaneAxis.XY)
                    {
                        return new Plane(transform.up, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.X_AXIS && planeAxis == PlaneAxis.YZ)
                    {
                        return new Plane(-transform.forward, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.Y_AXIS && planeAxis == PlaneAxis.XY)
                    {
                        return new Plane(transform.right, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.Y_AXIS && planeAxis == PlaneAxis.YZ)
                    {
                        return new Plane(-transform.forward, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.Y_AXIS && planeAxis == PlaneAxis.XZ)
                    {
                        return new Plane(transform.right, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.Z_AXIS && planeAxis == PlaneAxis.XZ)
                    {
                        return new Plane(transform.right, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.Z_AXIS && planeAxis == PlaneAxis.YZ)
                    {
                        return new Plane(transform.up, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.Z_AXIS && planeAxis == PlaneAxis.XY)
                    {
                        return new Plane(transform.right, transform.position);
                    }
                    break;
                // Unlike GetPlane, the Rotation result here depends on the axis: XY gives right
                // for all three axes, while XZ gives -forward for X but right for Y and Z.
                case GizmoType.Rotation:
                    if (gizmoAxis == GizmoAxis.X_AXIS && planeAxis == PlaneAxis.XZ)
                    {
                        return new Plane(-transform.forward, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.X_AXIS && planeAxis == PlaneAxis.XY)
                    {
                        return new Plane(transform.right, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.X_AXIS && planeAxis == PlaneAxis.YZ)
                    {
                        return new Plane(-transform.forward, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.Y_AXIS && planeAxis == PlaneAxis.XY)
                    {
                        return new Plane(transform.right, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.Y_AXIS && planeAxis == PlaneAxis.YZ)
                    {
                        return new Plane(-transform.forward, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.Y_AXIS && planeAxis == PlaneAxis.XZ)
                    {
                        return new Plane(transform.right, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.Z_AXIS && planeAxis == PlaneAxis.XZ)
                    {
                        return new Plane(transform.right, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.Z_AXIS && planeAxis == PlaneAxis.YZ)
                    {
                        return new Plane(transform.up, transform.position);
                    }
                    else if (gizmoAxis == GizmoAxis.Z_AXIS && planeAxis == PlaneAxis.XY)
                    {
                        return new Plane(transform.right, transform.position);
                    }
                    break;
            }

            // default case
            return new Plane(-transform.forward, transform.position);
        }
    }
}
