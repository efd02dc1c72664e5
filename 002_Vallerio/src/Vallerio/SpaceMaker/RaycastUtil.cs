/*
 * Geometry helpers for the gizmo: a unit square through a target's pivot, its screen projection, a
 * tilt angle read from it, and segment-box intersection. OrientedPlanePoints builds an
 * OrientedPlane, Convert projects it into an OrientedScreenPlane, and PreferPlaneAngle and
 * DebugScreenObjectAssign read that screen shape. RaycastAllToAABB stands apart and returns one
 * ContactInfo per box face the segment crosses.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using VallerioUtils.CollectionExtensions;

namespace Vallerio.SpaceMaker
{
    #region 강의코드 재사용

    /// <summary>
    /// A point where a segment crosses a box face, tagged with the plane that face lies in.
    /// </summary>
    public class ContactInfo
    {
        public Vector3 pos;
        public PlaneAxis axis;

        public ContactInfo(Vector3 pos, PlaneAxis axis)
        {
            this.pos = pos;
            this.axis = axis;
        }

        /// <summary>
        /// The field assignment stores a copy because Vector3 is a struct, so the caller may reuse
        /// its variable afterwards.
        /// </summary>
        public ContactInfo(ref Vector3 pos, PlaneAxis axis)
        {
            this.pos = pos;
            this.axis = axis;
        }
    }

    /// <summary>
    /// Four square corners in order around the square; when built by OrientedPlanePoints, points[i]
    /// equals center + localPoints[i].
    /// </summary>
    public class OrientedPlane
    {
        public Vector3 center;
        public List<Vector3> points;
        public List<Vector3> localPoints;
    }

    public class OrientedScreenPlane
    {
        public Vector2 center;
        public List<Vector2> points;
        public List<Vector2> localPoints;
    }
    #endregion

    public class RaycastUtil
    {
        #region 강의코드 재사용, 목적에 맞추어 변형 및 함수 추가

        /// <summary>
        /// YZ gives blue, XZ red and XY green; any other value also gives green.
        /// </summary>
        public static Color ToColor(PlaneAxis axis)
        {
            switch (axis)
            {
                case PlaneAxis.YZ:
                    return Color.blue;
                case PlaneAxis.XZ:
                    return Color.red;
                case PlaneAxis.XY:
                    return Color.green;
                default:
                    break;
            }
            return Color.green;
        }

        /// <summary>
        /// Any index other than 0, 1 or 2, negative included, gives magenta.
        /// </summary>
        public static Color ToColor(int index)
        {
            switch (index)
            {
                case 0:
                    return Color.blue;
                case 1:
                    return Color.red;
                case 2:
                    return Color.green;
                default:
                    break;
            }
            return Color.magenta;
        }

        /// <summary>
        /// Each object needs a RectTransform, and points needs at least as many entries as there
        /// are objects, or the loop throws.
        /// </summary>
        public static void DebugScreenObjectAssign(List<GameObject> screenPointObjects, OrientedScreenPlane orientedScreenPlane)
        {
            foreach (var (rect, index) in screenPointObjects.Select((r, i) => (r.GetComponent<RectTransform>(), i)))
            {
                rect.anchoredPosition = orientedScreenPlane.points[index];
            }
        }

        /// <summary>
        /// 회전에서 팔각형 안이 어느 각도 정도로 돌고 있는지
        /// </summary>
        public static float PreferPlaneAngle(OrientedScreenPlane orientedScreenPlane, GizmoAxis gizmoAxis = GizmoAxis.X_AXIS)
        {
            // Needs at least four points. With the X_AXIS square, points 0–1 lie on the local -z
            // edge and 2–3 on the +z edge, so b − t follows the target's local z as seen on
            // screen.
            Vector2 t = orientedScreenPlane.points[0].ToCenter(orientedScreenPlane.points[1]);
            Vector2 b = orientedScreenPlane.points[2].ToCenter(orientedScreenPlane.points[3]);

            Vector2 l = orientedScreenPlane.points[1].ToCenter(orientedScreenPlane.points[2]);
            Vector2 r = orientedScreenPlane.points[3].ToCenter(orientedScreenPlane.points[0]);

            var isCCW = orientedScreenPlane.points[0].CCW(orientedScreenPlane.points[1], orientedScreenPlane.points[2]);
            // Vector3.Angle is unsigned (0–180), so X_AXIS yields -180 to 180: b − t pointing
            // straight up gives 0, and pointing sideways gives 90 signed by the winding. Y_AXIS
            // and Z_AXIS always return 0.
            return gizmoAxis switch
            {
                GizmoAxis.X_AXIS => Vector3.Angle(Vector2.up, (b - t).normalized) * (isCCW ? 1 : -1),
                GizmoAxis.Y_AXIS =>  0 ,
                GizmoAxis.Z_AXIS => 0,
                _ => 0
            };
        }


        public static OrientedScreenPlane Convert(OrientedPlane orientedPlane, Camera mainCamera)
        {
            List<Vector2> orientedScreenPlanePoints = new List<Vector2>();
            foreach (Vector3 worldPoint in orientedPlane.points)
            {
                // The implicit Vector3-to-Vector2 conversion drops the depth component and keeps
                // the pixel x and y.
                orientedScreenPlanePoints.Add(mainCamera.WorldToScreenPoint(worldPoint));
            }

            // world postion
            // 회전, 이동 -> 카메라에 투영된 스크린 좌표, 변형
            var centerC = orientedScreenPlanePoints.ToCenter();
            return new OrientedScreenPlane()
            {
                center = centerC,
                points = orientedScreenPlanePoints,
                localPoints = orientedScreenPlanePoints.ConvertAll(p => p - centerC),
            };
        }

        /// <summary>
        /// Bounds(target.position, Vector3.one) gives extents of 0.5. TransformVector applies the
        /// target's rotation and scale but not its position, so A–H are cube corners relative to
        /// the pivot. Averaging two corners that differ in one coordinate zeroes that coordinate.
        /// </summary>
        public static OrientedPlane OrientedPlanePoints(Transform target, GizmoAxis gizmoAxis = GizmoAxis.X_AXIS)
        {
            var bounds = new Bounds(target.position, Vector3.one);

            var center = bounds.center;
            var e = bounds.extents;

            var abcd = new List<Vector3>();

            var A = target.TransformVector(new Vector3(-e.x, -e.y, -e.z));
            var B = target.TransformVector(new Vector3(-e.x, -e.y, e.z));
            var C = target.TransformVector(new Vector3(e.x, -e.y, -e.z));
            var D = target.TransformVector(new Vector3(e.x, -e.y, e.z));

            var E = target.TransformVector(new Vector3(-e.x, e.y, -e.z));
            var F = target.TransformVector(new Vector3(-e.x, e.y, e.z));
            var G = target.TransformVector(new Vector3(e.x, e.y, -e.z));
            var H = target.TransformVector(new Vector3(e.x, e.y, e.z));

            // Y_AXIS keeps local y = 0, Z_AXIS keeps z = 0, and X_AXIS or any other value keeps x
            // = 0. Example, unrotated and unscaled: X_AXIS gives offsets (0,-0.5,-0.5),
            // (0,0.5,-0.5), (0,0.5,0.5), (0,-0.5,0.5).
            switch (gizmoAxis)
            {
                case GizmoAxis.Y_AXIS:
                    abcd.Add(Vector3.Lerp(A, E, 0.5f));
                    abcd.Add(Vector3.Lerp(B, F, 0.5f));
                    abcd.Add(Vector3.Lerp(D, H, 0.5f));
                    abcd.Add(Vector3.Lerp(C, G, 0.5f));
                    break;
                case GizmoAxis.Z_AXIS:
                    abcd.Add(Vector3.Lerp(A, B, 0.5f));
                    abcd.Add(Vector3.Lerp(E, F, 0.5f));
                    abcd.Add(Vector3.Lerp(G, H, 0.5f));
                    abcd.Add(Vector3.Lerp(C, D, 0.5f));
                    break;
                case GizmoAxis.X_AXIS:
                default:
                    abcd.Add(Vector3.Lerp(A, C, 0.5f));
                    abcd.Add(Vector3.Lerp(E, G, 0.5f));
                    abcd.Add(Vector3.Lerp(F, H, 0.5f));
                    abcd.Add(Vector3.Lerp(B, D, 0.5f));
                    break;
            }

            // world postion
            // 회전, 이동 -> 카메라에 투영된 스크린 좌표, 변형

            return new OrientedPlane()
            {
                center = center,
                points = abcd.ConvertAll(p => p + center),
                localPoints = abcd,
            };
        }

        /// <summary>
        /// Faces are tested at min.x, max.x, min.y, max.y, min.z and max.z, and contacts come back
        /// in that order, not sorted by distance. Face edges are inclusive, so a segment through an
        /// edge or corner can report the same point for two or three faces. An empty list means no
        /// face was hit.
        /// </summary>
        public static List<ContactInfo> RaycastAllToAABB(ref Vector3 origin, ref Vector3 end, ref Bounds bounds)
        {
            ref var A = ref origin;
            ref var B = ref end;

            var min = bounds.min;
            var max = bounds.max;

            var AB = B - A;

            var contactInfos = new List<ContactInfo>();

            Vector3 C;
            // If the segment is parallel to this face, t becomes infinite or NaN, the other
            // coordinates turn infinite or NaN, and In rejects them for finite bounds.
            RayToYZ(ref A, ref B, min.x, out C);
            if (In(C.y, min.y, max.y) && In(C.z, min.z, max.z) && ValidDistance(ref AB, ref A, ref C))
            {
                contactInfos.Add(new ContactInfo(ref C, PlaneAxis.YZ));
            }

            RayToYZ(ref A, ref B, max.x, out C);
            if (In(C.y, min.y, max.y) && In(C.z, min.z, max.z) && ValidDistance(ref AB, ref A, ref C))
            {
                contactInfos.Add(new ContactInfo(ref C, PlaneAxis.YZ));
            }

            RayToXZ(ref A, ref B, min.y, out C);
            if (In(C.x, min.x, max.x) && In(C.z, min.z, max.z) && ValidDistance(ref AB, ref A, ref C))
            {
                contactInfos.Add(new ContactInfo(ref C, PlaneAxis.XZ));
            }

            RayToXZ(ref A, ref B, max.y, out C);
            if (In(C.x, min.x, max.x) && In(C.z, min.z, max.z) && ValidDistance(ref AB, ref A, ref C))
            {
                contactInfos.Add(new ContactInfo(ref C, PlaneAxis.XZ));
            }

            RayToXY(ref A, ref B, min.z, out C);
            if (In(C.x, min.x, max.x) && In(C.y, min.y, max.y) && ValidDistance(ref AB, ref A, ref C))
            {
                contactInfos.Add(new ContactInfo(ref C, PlaneAxis.XY));
            }

            RayToXY(ref A, ref B, max.z, out C);
            if (In(C.x, min.x, max.x) && In(C.y, min.y, max.y) && ValidDistance(ref AB, ref A, ref C))
            {
                contactInfos.Add(new ContactInfo(ref C, PlaneAxis.XY));
            }

            return contactInfos;
        }

        /// <summary>
        /// XY 평면과 교차하는 위치를 반환한다.
        /// </summary>
        private static void RayToXY(ref Vector3 A, ref Vector3 B, float planeZ, out Vector3 C)
        {
            // t is 0 at B and 1 at A, and it is not clamped. Example: A=(0,0,-5), B=(0,0,5) and
            // planeZ=0.5 give t = 4.5/10 = 0.45 and C = (0,0,0.5).
            var t = (B.z - planeZ) / (B.z - A.z);

            C = new Vector3()
            {
                x = (A.x - B.x) * t + B.x,
                y = (A.y - B.y) * t + B.y,
                z = planeZ
            };
        }

        private static void RayToXZ(ref Vector3 A, ref Vector3 B, float planeY, out Vector3 C)
        {
            var t = (B.y - planeY) / (B.y - A.y);

            C = new Vector3()
            {
                x = (A.x - B.x) * t + B.x,
                y = planeY,
                z = (A.z - B.z) * t + B.z
            };
        }

        private static void RayToYZ(ref Vector3 A, ref Vector3 B, float planeX, out Vector3 C)
        {
            var t = (B.x - planeX) / (B.x - A.x);

            C = new Vector3()
            {
                x = planeX,
                y = (A.y - B.y) * t + B.y,
                z = (A.z - B.z) * t + B.z
            };
        }

        private static bool In(float value, float min, float max)
        {
            return min <= value && value <= max;
        }

        private static bool ValidDistance(ref Vector3 AB, ref Vector3 A, ref Vector3 contact)
        {
            // Squared lengths avoid square roots; a contact exactly as far from A as B is still
            // counts.
            var sqrLength = AB.sqrMagnitude;
            var tarLength = (contact - A).sqrMagnitude;
            return !(sqrLength < tarLength);
        }

        #endregion
    }
}
