/*
 * Rotates a target by dragging one axis ring. A press fixes the pivot, the target's axis frame,
 * the ring's rotation axis and a plane through the pivot facing the camera. Each drag event
 * computes a degree increment in one of two ways. When the axis is not aligned with the view, the
 * screen delta is measured along the cross of axis and view direction. When it is aligned, the
 * signed angle between successive pointer hits on the facing plane is used. The increment turns
 * the gizmo's own transform, which is then sent to the broker. In world space the gizmo returns to
 * identity rotation on release.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Vallerio.SpaceMaker
{
    public class RotationGizmo : GizmoBase
    {
        private AxisInfo axisInfo;
        /// <summary>
        /// Axis in axisInfo's frame. ConfigProjectionPlane reassigns it to the same dragged axis
        /// during axis-mode steps.
        /// </summary>
        private Vector3 rotationAxis;
        /// <summary>
        /// Pivot-to-camera direction fixed at press. The facing plane keeps this normal for the
        /// whole drag.
        /// </summary>
        private Vector3 planeNormal;
        private Vector3 pivotPoint;
        private Vector3 projected;
        /// <summary>
        /// Degrees for the current event only. Rotate applies it as an increment, not as a running
        /// total.
        /// </summary>
        private float rotateAmount;
        /// <summary>
        /// Latest pointer hit on the facing plane. In arc mode, beginProjectionPoint holds the
        /// previous hit.
        /// </summary>
        private Vector3 facingProjectionPoint;
        private Vector3 beginProjectionPoint;
        private Vector3 referenceVector;
        
        public override void OnPointerDown(GameObject targetGO)
        {
            base.OnPointerDown(targetGO);

            if (selectorSO != null)
            {
                dragAxis = selectorSO.GetAxisType(parts);

                // Pivot is the gizmo's position at press time, and it stays fixed for the drag.
                pivotPoint = gizmo.transform.position;
                // Fills the dirX, dirY and dirZ vectors that the switch below reads.
                this.axisInfo.Set(gizmo.TargetObject.transform, ref pivotPoint, gizmo.Space);
                // The turn starts from the target's rotation, which Rotate hands back to the target.
                gizmo.transform.rotation = gizmo.TargetObject.transform.rotation;

                switch (dragAxis)
                {
                    case GizmoAxis.X_AXIS:
                        this.rotationAxis = this.axisInfo.dirX;
                        break;
                    case GizmoAxis.Y_AXIS:
                        this.rotationAxis = this.axisInfo.dirY;
                        break;
                    case GizmoAxis.Z_AXIS:
                        this.rotationAxis = this.axisInfo.dirZ;
                        break;
                }

                // Points from the pivot toward the camera, so the plane built from it faces the
                // viewer.
                this.planeNormal = (this.GizmoCamera.transform.position - pivotPoint).normalized;
                // Zero only when the axis is parallel to the view direction. Example: axis (0,1,0)
                // and normal (0,0,1) give (1,0,0), while axis (0,0,1) gives zero. Unity's Vector3
                // comparison has a tiny tolerance, so only near-exact alignment picks arc mode.
                projected = Vector3.Cross(rotationAxis, planeNormal);
                
                Debug.Log($">>> projected {projected}// rotationAxis {rotationAxis}, planeNormal{planeNormal}");

                this.ProjectToFacingPlane(out var projectionPoint);
                this.facingProjectionPoint = projectionPoint;
                // The begin point is the first arc reference; RotateToArc compares each later
                // point to it and then moves it forward to that point.
                this.beginProjectionPoint = this.facingProjectionPoint;
            }
        }

        /// <summary>
        /// Reads Input.mousePosition rather than event data. When the ray misses the plane,
        /// enterPoint falls back to the world origin.
        /// </summary>
        private void ProjectToFacingPlane(out Vector3 enterPoint)
        {
            var projectionPlane = new Plane(planeNormal, pivotPoint);
            var ray = GizmoCamera.ScreenPointToRay(Input.mousePosition);
            if (projectionPlane.Raycast(ray, out var distance))
            {
                enterPoint = ray.GetPoint(distance);
            }
            else
            {
                Debug.LogWarning("planeEnterPoint config FAIL");
                enterPoint = Vector3.zero;
            }

            Debug.DrawLine(ray.origin, enterPoint, Color.magenta, 2);
        }

        public override void ProcessBeginDrag(PointerEventData eventData)
        {
            if (selectorSO.IsProcessing == false)
            {
                return;
            }

            if (selectorSO != null)
            {
                this.Rotate(eventData.delta);
            }
        }

        public override void ProcessDrag(PointerEventData eventData)
        {
            if (selectorSO.IsProcessing == false)
            {
                return;
            }

            if (selectorSO != null)
            {
                this.Rotate(eventData.delta);
            }
        }

        public override void ProcessEndDrag(PointerEventData eventData)
        {
            if (selectorSO.IsProcessing == false)
            {
                return;
            }

            if (selectorSO != null)
            {
                this.Rotate(eventData.delta);
            }

            selectorSO.SetProcessingState(false, null);

            // Base OnEndDrag then calls OnPointerUp, which repeats this reset in world space.
            if (this.gizmo.Space == Space.World)
            {
                this.ResetGizmoRotation();
            }
        }

        /// <summary>
        /// The mode is fixed at press by projected, so it does not change partway through a drag.
        /// </summary>
        private void Rotate(Vector3 delta)
        {
            if (projected != Vector3.zero)
            {
                RotateToAxis(delta);
            }
            else
            {
                RotateToArc(delta);
            }

            // Turns the gizmo, not the target, by this event's increment in the gizmo's space. The
            // broker receives the whole gizmo transform.
            gizmo.transform.Rotate(rotationAxis, this.rotateAmount, this.gizmo.Space);
            universalStateBroker.UpdateRotation(gizmo.transform);
        }

        /// <summary>
        /// The reference point decides the sign, and the amount comes from
        /// Vector3Ex.MagnitudeInDirection applied to delta and projected.
        /// </summary>
        private void RotateToAxis(Vector3 delta)
        {
            this.ProjectToFacingPlane(out Vector3 projectionPoint);
            this.facingProjectionPoint = projectionPoint;
            var projectionPlane = this.ConfigProjectionPlane();
            
            this.ConfigReferenceProjectionPoint(projectionPlane, out var referenceProjectionPoint);
            
            // Example: pivot at the origin, reference (2,1,0) and projected (1,0,0) give a
            // positive dot product, so the amount keeps its sign.
            var sameDirFromPivot = Vector3.Dot((referenceProjectionPoint - pivotPoint).normalized, projected.normalized) > 0;
            
            this.rotateAmount = sameDirFromPivot ? Vector3Ex.MagnitudeInDirection(delta, projected, true) : -Vector3Ex.MagnitudeInDirection(delta, projected, true);

            Debug.DrawLine(pivotPoint, pivotPoint + (this.facingProjectionPoint - pivotPoint).normalized, Color.cyan, 2);
            Debug.DrawLine(pivotPoint, pivotPoint + (referenceProjectionPoint - pivotPoint).normalized, Color.black, 2);
        }

        private void OnDrawGizmos()
        {
        }

        /// <summary>
        /// Measures how far the pointer has swept around the pivot since the previous event.
        /// </summary>
        private void RotateToArc(Vector3 delta)
        {
            Debug.Log(">>> RotateToArc");
            ProjectToFacingPlane(out Vector3 projectionPoint);
            this.facingProjectionPoint = projectionPoint;

            Debug.DrawLine(pivotPoint, beginProjectionPoint, Color.cyan, 2);
            Debug.DrawLine(pivotPoint, facingProjectionPoint, Color.gray, 2);

            var beginDirFromPivot = beginProjectionPoint - pivotPoint;
            var endDirFromPivot = facingProjectionPoint - pivotPoint;

            Debug.DrawLine(pivotPoint, pivotPoint + beginDirFromPivot.normalized * 0.5f, Color.blue, 2);
            Debug.DrawLine(pivotPoint, pivotPoint + endDirFromPivot.normalized * 0.5f, Color.red, 2);

            // The normalized vectors already have length one, so the divisor is one. The sign
            // comes from which way the arc turns about the rotation axis.
            var radian = Math.Acos(Mathf.Clamp(Vector3.Dot(endDirFromPivot.normalized, beginDirFromPivot.normalized) / (endDirFromPivot.normalized.magnitude * beginDirFromPivot.normalized.magnitude), -1f, 1f))
                * Math.Sign(Vector3.Dot(Vector3.Cross(beginDirFromPivot, endDirFromPivot), rotationAxis));
            Debug.Log($">>> radian: {radian}");
            // Example: begin (1,0,0), end (0,1,0), axis (0,0,1). The acos of 0 is about 1.5708,
            // and the cross (0,0,1) agrees with the axis, so the result is +90 degrees. Math.Sign
            // gives 0 when the cross is perpendicular to the axis, for instance when the two
            // directions are exactly opposite, so such a step turns by 0.
            var angle = radian * (180 / Math.PI);
            Debug.Log($">>> degree: {angle}");
            rotateAmount = (float)angle;
            beginProjectionPoint = facingProjectionPoint;
        }

        /// <summary>
        /// Builds the plane through the pivot with otherAxis2 as its normal: dirZ for X and Y, and
        /// dirY for Z. A default dragAxis leaves both the normal and rotationAxis zero.
        /// </summary>
        private Plane ConfigProjectionPlane()
        {
            ConfigNearAxis(out var nearAxis, out var otherAxis1, out var otherAxis2);
            rotationAxis = nearAxis;
            return new Plane(otherAxis2, pivotPoint);
        }

        /// <summary>
        /// Uses world x and y, not axisInfo. A point on the negative-x side of the pivot is
        /// mirrored to the positive side. The cast then runs along the plane normal, downward when
        /// the point is above the pivot and upward otherwise.
        /// </summary>
        private void ConfigReferenceProjectionPoint(Plane projectionPlane, out Vector3 referenceProjectionPoint)
        {
            var normalDirToFacingPoint = (facingProjectionPoint - pivotPoint).y > 0 ? -1 : 1;
            var xDirToPlainFromPivot = (facingProjectionPoint - pivotPoint).x > 0 ? 1 : -1;
            var circleProjectionPoint = new Vector3(pivotPoint.x + Mathf.Abs(this.facingProjectionPoint.x - pivotPoint.x),
                this.facingProjectionPoint.y, this.facingProjectionPoint.z);

            var startPoint = xDirToPlainFromPivot > 0 ? facingProjectionPoint : circleProjectionPoint;
            // Example: pivot at the origin, facing point (-2,1,3) and plane normal (0,0,1).
            // Mirroring gives the start (2,1,3), and y > 0 flips the direction to (0,0,-1). The
            // cast hits after 3, so the reference is (2,1,0).
            var ray = new Ray(startPoint, projectionPlane.normal * normalDirToFacingPoint);
            if (projectionPlane.Raycast(ray, out var distance))
            {
                referenceProjectionPoint = ray.GetPoint(distance);
            }
            else
            {
                Debug.LogWarning("ProjectPoint config FAIL");
                referenceProjectionPoint = Vector3.zero;
            }
        }

        /// <summary>
        /// Any other dragAxis returns all three vectors as zero. ConfigProjectionPlane reads only
        /// nearAxis and otherAxis2.
        /// </summary>
        private void ConfigNearAxis(out Vector3 nearAxis, out Vector3 otherAxis1, out Vector3 otherAxis2)
        {
            Debug.Log($">>> ConfigNearAxis:: dragAxis: {dragAxis}");
            otherAxis1 = otherAxis2 = Vector3.zero;
            switch (dragAxis)
            {
                case GizmoAxis.X_AXIS:
                    otherAxis1 = axisInfo.dirY;
                    otherAxis2 = axisInfo.dirZ;
                    nearAxis = axisInfo.dirX;
                    break;
                case GizmoAxis.Y_AXIS:
                    otherAxis1 = axisInfo.dirX;
                    otherAxis2 = axisInfo.dirZ;
                    nearAxis = axisInfo.dirY;
                    break;
                case GizmoAxis.Z_AXIS:
                    otherAxis1 = axisInfo.dirX;
                    otherAxis2 = axisInfo.dirY;
                    nearAxis = axisInfo.dirZ;
                    break;
                default:
                    nearAxis = Vector3.zero;
                    break;
            }
            Debug.Log($">>> ConfigNearAxis:: nearAxis: {nearAxis}, otherAxis1: {otherAxis1}, otherAxis2: {otherAxis2}");
        }

        public override void OnPointerUp(GameObject targetGO)
        {
            base.OnPointerUp(targetGO);

            // Identity rotation realigns the gizmo with the world axes once idle. In local space
            // the gizmo keeps the target's rotation.
            if (this.gizmo.Space == Space.World)
            {
                this.ResetGizmoRotation();
            }
        }

        private void ResetGizmoRotation()
        {
            this.gizmo.transform.rotation = Quaternion.identity;
        }
    }
}
