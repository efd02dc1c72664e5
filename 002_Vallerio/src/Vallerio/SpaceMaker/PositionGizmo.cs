/*
 * Moves a target along one axis by dragging a handle. A press builds a PlaneInfo for the chosen
 * axis. Each drag event casts the pointer ray onto that plane and drops the hit onto
 * planeInfo.crossPlane. It then adds the grab offset recorded on the first drag event and clamps
 * the result to a sphere around the camera. Finally it sends the position through
 * universalStateBroker. OnPointerDown must precede the drag events, since they do nothing while
 * planeInfo is null. While idle, Update lets selectorSO hide handles relative to the camera
 * direction.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Vallerio.SpaceMaker
{
    public class PositionGizmo : GizmoBase
    {
        /// <summary>
        /// Gap between the target and the first projected point, so the target keeps its place
        /// under the pointer. Example: target (2,0,0) and first point (2.5,0,0) give (-0.5,0,0); a
        /// later point (3.5,0,0) then moves the target to (3,0,0).
        /// </summary>
        private Vector3 offset = Vector3.zero;

        protected override void Update()
        {
            // Visibility is updated only while idle, so handles keep their state during a drag.
            if (selectorSO.IsProcessing == false)
            {
                // Unit vector from the gizmo's anchor toward the camera.
                var cameraDir = (this.gizmo.GizmoCamera.transform.position - this.gizmo.AnchorObject.transform.position).normalized;

                selectorSO.HideOnParallelToCamera(GizmoType.Position, this.transform, parts, gizmo.Space, cameraDir);
            }
        }

        public override void OnPointerDown(GameObject targetGO)
        {
            base.OnPointerDown(targetGO);
            // Rebuilt on every press from the gizmo's current type, the dragAxis just read by the
            // base class, and the camera.
            planeInfo = gizmo.ConfigPlane(gizmo.CurrentType.Value, dragAxis, GizmoCamera);
        }

        public override void ProcessBeginDrag(PointerEventData eventData)
        {
            if (selectorSO.IsProcessing == false)
            {
                return;
            }

            if (selectorSO != null && planeInfo != null)
            {
                // Only the first event passes true, so the offset is measured once per drag and
                // reused afterwards.
                MoveToPlane(eventData, true);
            }
        }

        public override void ProcessDrag(PointerEventData eventData)
        {
            if (selectorSO.IsProcessing == false)
            {
                return;
            }

            if (selectorSO != null && planeInfo != null)
            {
                MoveToPlane(eventData, false);
            }
        }

        public override void ProcessEndDrag(PointerEventData eventData)
        {
            if (selectorSO.IsProcessing == false)
            {
                return;
            }

            if (selectorSO != null && planeInfo != null)
            {
                MoveToPlane(eventData, false);
            }

            // Base OnEndDrag then calls OnPointerUp, which clears processing again and notifies
            // the broker.
            selectorSO.SetProcessingState(false, null);
        }

        /// <summary>
        /// The hit is routed by whether planeAxis contains the dragged axis. Example: X with XZ or
        /// XY goes to ApplyAxisPosition, and X with YZ goes to ApplyAxisDistance. Any other
        /// pairing, or a missed plane, moves nothing.
        /// </summary>
        private void MoveToPlane(PointerEventData eventData, bool updateOffset = true)
        {
            var pointerPositionRay = GizmoCamera.ScreenPointToRay(eventData.position);
            bool raycastHit = planeInfo.plane.Raycast(pointerPositionRay, out var distance);
            if (raycastHit)
            {
                var rayPoint = pointerPositionRay.GetPoint(distance);
                switch (dragAxis)
                {
                    case GizmoAxis.X_AXIS:
                        if (planeInfo.planeAxis == PlaneAxis.XZ || planeInfo.planeAxis == PlaneAxis.XY)
                        {
                            ApplyAxisPosition(ref rayPoint, planeInfo, updateOffset);
                        }
                        else if (planeInfo.planeAxis == PlaneAxis.YZ)
                        {
                            ApplyAxisDistance(ref rayPoint, planeInfo, updateOffset);
                        }
                        break;
                    case GizmoAxis.Y_AXIS:
                        if (planeInfo.planeAxis == PlaneAxis.XY || planeInfo.planeAxis == PlaneAxis.YZ)
                        {
                            ApplyAxisPosition(ref rayPoint, planeInfo, updateOffset);
                        }
                        else if (planeInfo.planeAxis == PlaneAxis.XZ)
                        {
                            ApplyAxisDistance(ref rayPoint, planeInfo, updateOffset);
                        }
                        break;
                    case GizmoAxis.Z_AXIS:
                        if (planeInfo.planeAxis == PlaneAxis.XZ || planeInfo.planeAxis == PlaneAxis.YZ)
                        {
                            ApplyAxisPosition(ref rayPoint, planeInfo, updateOffset);
                        }
                        else if (planeInfo.planeAxis == PlaneAxis.XY)
                        {
                            ApplyAxisDistance(ref rayPoint, planeInfo, updateOffset);
                        }
                        break;
                }
            }
            else
            {
                // On a miss, the ray is logged and drawn for three seconds to show where it went.
                Debug.Log($">>> raycastHit: {raycastHit}, distance: {distance}");
                Debug.DrawRay(pointerPositionRay.origin, pointerPositionRay.direction * GizmoCamera.farClipPlane, Color.yellow, 3f);
            }
        }

        /// <summary>
        /// Drops the hit point perpendicularly onto crossPlane by casting along the plane's normal,
        /// flipped to face back toward the plane. Example: crossPlane through the origin with
        /// normal (0,0,1), and planeInfo.position at the origin. Hit (3,1,2) lies forward, so the
        /// ray runs along (0,0,-1) for a distance of 2 and ends at (3,1,0).
        /// </summary>
        private void ApplyAxisPosition(ref Vector3 rayPoint, PlaneInfo planeInfo, bool updateOffset)
        {
            var forward = IsForwardToCrossPlaneNormal(ref rayPoint, planeInfo, out float crossAngle);
            var pointerRay = new Ray(rayPoint, planeInfo.crossPlane.normal * (forward ? -1 : 1));
            var endPos = Vector3.zero;
            if (planeInfo.crossPlane.Raycast(pointerRay, out float distance))
            {
                endPos = pointerRay.GetPoint(distance);
                if (updateOffset)
                {
                    offset = gizmo.TargetObject.transform.position - endPos;
                }

                var position = endPos + offset;
                ClampMoveDistance(position, out var finalPoint);

                universalStateBroker.UpdatePosition(finalPoint);
            }
            else
            {
                Debug.LogWarning($"ApplyAxis angle : {crossAngle}");
            }
        }

        /// <summary>
        /// Same projection, offset and clamp as ApplyAxisPosition. The only difference is that a
        /// missed cast here logs nothing.
        /// </summary>
        private void ApplyAxisDistance(ref Vector3 rayPoint, PlaneInfo planeInfo, bool updateOffset)
        {
            Debug.Log($"ApplyAxisDistance");
            var forward = IsForwardToCrossPlaneNormal(ref rayPoint, planeInfo, out float crossAngle);
            var pointerRay = new Ray(rayPoint, planeInfo.crossPlane.normal * (forward ? -1 : 1));
            var endPos = Vector3.zero;

            if (planeInfo.crossPlane.Raycast(pointerRay, out float distance))
            {
                endPos = pointerRay.GetPoint(distance);
                if (updateOffset)
                {
                    offset = gizmo.TargetObject.transform.position - endPos;
                }

                var position = endPos + offset;

                ClampMoveDistance(position, out var finalPoint);
                universalStateBroker.UpdatePosition(finalPoint);
            }
        }

        /// <summary>
        /// Keeps the result inside a sphere around the camera whose radius is half of Sphere's
        /// world x scale. A point at exactly the radius takes the clamp branch and comes out
        /// unchanged.
        /// </summary>
        private void ClampMoveDistance(Vector3 position, out Vector3 endPosition)
        {
            var dirVector = position - this.GizmoCamera.transform.position;
            var dirNormal = dirVector.normalized;
            var sphereRadious = this.Sphere.transform.lossyScale.x / 2;
            // Example: camera at the origin and a scale of 20 give a radius of 10. Then (0,0,15)
            // becomes (0,0,10), while (0,0,5) passes through unchanged.
            endPosition = dirVector.magnitude < sphereRadious ? position : this.GizmoCamera.transform.position + dirNormal * sphereRadious;
        }
    }
}
