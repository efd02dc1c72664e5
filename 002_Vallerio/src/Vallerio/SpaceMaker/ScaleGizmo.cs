/*
 * Scales the gizmo's target object from pointer drags on a scale handle. OnPointerDown records the
 * grabbed axis, its direction and the target's starting scale. An axis handle also gets a drag
 * plane from gizmo.ConfigPlane, while the center object leaves planeInfo null. The drag phases
 * then route to ScaleToPlane for a single axis or to ScaleToFacingPlane for uniform scaling, and
 * each event sets the scale to the starting scale plus a fresh delta rather than adding to the
 * current scale. End of drag resets the handle visuals and clears the selector's processing state.
 */
using ContentStudio;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Vallerio.SpaceMaker
{
    public class ScaleGizmo : GizmoBase
    {
        /// <summary>
        /// Direction of the grabbed axis; every single-axis delta is this vector times a signed
        /// distance.
        /// </summary>
        private Vector3 scaleVector = Vector3.zero;
        /// <summary>
        /// Anchor position minus the first projected drag point, taken on the begin-drag event.
        /// Subtracting it from the anchor gives the drag start point, so deltas begin at zero.
        /// </summary>
        private Vector3 offset = Vector3.zero;

        private float handleToAxisPointDistanceRatio = 1f;

        private GameObject dragAxisObj;
        private GameObject gizmoHandle;
        /// <summary>
        /// Target scale at pointer down; every UpdateLocalScale call adds its delta to this value,
        /// not to the current scale.
        /// </summary>
        private Vector3 prevTargetScale;
        
        /// <summary>
        /// Applied only by the uniform, camera-facing path.
        /// </summary>
        public float scaleMultiplier = 1f;
        private GizmoScaleMgr selectGizmoScaleMgr;

        // draging into positive axis pos or negative axis pos
        private bool isPositive;
        

        protected override void Update()
        {
            // Hiding parts that are parallel to the view is skipped while a drag is in progress,
            // so the grabbed handle is not hidden mid-drag.
            if (!selectorSO.IsProcessing)
            {
                var direction = (gizmo.GizmoCamera.transform.position - gizmo.AnchorObject.transform.position).normalized;
                selectorSO.HideOnParallelToCamera(GizmoType.Scale, transform, parts, gizmo.Space, direction);
            }
        }
        
        public override void OnPointerDown(GameObject targetGO)
        {
            base.OnPointerDown(targetGO);
            
            // 터치시점에 어떤 축 잡았는지 판단
            dragAxis = selectorSO.GetAxisType(parts);
            // Taken here, before any drag event, so the axis stays fixed for the whole drag.
            scaleVector = GizmoUtil.GetAxisDir(dragAxis);
            dragAxisObj = selectorSO.GetAxisObject(parts); // 선택한 축 오브젝트 안에 있는 collider 하나 받는 것
            prevTargetScale = gizmo.TargetObject.transform.localScale;
            // The handle manager and drag plane are captured only for axis
            // handles, not for the center object.
            if (dragAxisObj != parts.centerObject)
            {
                gizmoHandle = selectorSO.GetAxisObjectPart(AxisPart.Handle, parts);
                selectGizmoScaleMgr = gizmoHandle.GetComponent<GizmoScaleMgr>();
                planeInfo = gizmo.ConfigPlane(gizmo.CurrentType.Value, dragAxis, GizmoCamera);
            }
            else
            {
                planeInfo = null;
            }
        }

        public override void ProcessBeginDrag(PointerEventData eventData)
        {
            Debug.Log(">>> ProcessBeginDrag");
            if (!selectorSO.IsProcessing)
            {
                return;
            }
            // A null planeInfo means the center object was grabbed, so the scale is uniform.
            if (selectorSO != null && planeInfo != null)
            {
                // Only the begin-drag call lets ScaleToPlane record a new offset; later calls
                // measure against that offset.
                ScaleToPlane(eventData);
            }
            else
            {
                ScaleToFacingPlane(eventData);
            }
        }

        public override void ProcessDrag(PointerEventData eventData)
        {
            if (!selectorSO.IsProcessing)
            {
                return;
            }
            if (selectorSO != null && planeInfo != null)
            {
                ScaleToPlane(eventData, false);
            }
            else
            {
                ScaleToFacingPlane(eventData);
            }
        }

        public override void ProcessEndDrag(PointerEventData eventData)
        {
            if (!selectorSO.IsProcessing)
            {
                return;
            }
            if (selectorSO != null && planeInfo != null)
            {
                ScaleToPlane(eventData, false);
                // Only the axis path has a scale manager to reset; the center path never captures
                // one.
                selectGizmoScaleMgr.ScaleReset();
            }
            else
            {
                ScaleToFacingPlane(eventData);
            }
            // Called before the state is cleared, because it still reads ProcessingCollider, and
            // the call below passes null.
            ResetAxisPartsScale(selectorSO.ProcessingCollider);
            selectorSO.SetProcessingState(false, null);
        }
        
        /// <summary>
        /// 집은 기즈모 핸들에 따라서 스케일 조정하는 역할
        /// </summary>
        /// <param name="eventData"></param>
        private void ScaleToPlane(PointerEventData eventData, bool updateOffset = true)
        {
            //카메라가 바라보는 방향 벡터
            var ray = GizmoCamera.ScreenPointToRay(eventData.position);
            // The mouse ray meets the drag plane. If the ray runs parallel or the plane lies
            // behind the camera, nothing is scaled and the miss is drawn in red.
            var raycastHit = planeInfo.plane.Raycast(ray, out var distance);
            if (raycastHit)
            {
                Debug.Log($">>> raycastHit: {raycastHit}");
                Debug.DrawLine(ray.origin, ray.GetPoint(distance), Color.yellow, 3f);
                var rayPoint = ray.GetPoint(distance);
            
                // When the plane's name contains the drag axis letter (for example X on XZ or XY),
                // ApplyAxisScale is used. On the remaining plane, ApplyAxisDistance is used.
                switch (dragAxis)
                {
                    case GizmoAxis.X_AXIS:
                        if (planeInfo.planeAxis is PlaneAxis.XZ or PlaneAxis.XY)
                            ApplyAxisScale(ref rayPoint, planeInfo, updateOffset);
                        else if (planeInfo.planeAxis is PlaneAxis.YZ)
                            ApplyAxisDistance(ref rayPoint, planeInfo, updateOffset);
                        break;
                    case GizmoAxis.Y_AXIS:
                        if (planeInfo.planeAxis is PlaneAxis.XY or PlaneAxis.YZ)
                            ApplyAxisScale(ref rayPoint, planeInfo, updateOffset);
                        else if (planeInfo.planeAxis is PlaneAxis.XZ)
                            ApplyAxisDistance(ref rayPoint, planeInfo, updateOffset);
                        break;
                    case GizmoAxis.Z_AXIS:
                        if (planeInfo.planeAxis is PlaneAxis.XZ or PlaneAxis.YZ)
                            ApplyAxisScale(ref rayPoint, planeInfo, updateOffset);
                        else if (planeInfo.planeAxis is PlaneAxis.XY)
                            ApplyAxisDistance(ref rayPoint, planeInfo, updateOffset);
                        break;
                }
            }
            else
            {
                Debug.Log($">>> raycastHit: {raycastHit}, distance: {distance}");
                Debug.DrawRay(ray.origin, ray.direction*GizmoCamera.farClipPlane, Color.red, 3f);
            }
        }

        private void ScaleToFacingPlane(PointerEventData eventData)
        {
            // surface가 기즈모를 바라보는 씬의 평면을 기준으로 조작
            var ray = GizmoCamera.ScreenPointToRay(eventData.position);
            // The plane through the axis object faces the camera, whichever way the camera looks,
            // and the drag is measured along the camera's right and up.
            var plane = new Plane(-GizmoCamera.transform.forward, dragAxisObj.transform.position);

            if (plane.Raycast(ray, out var distance))
            {
                var rayPoint = ray.GetPoint(distance);
                var distanceFromAnchor = Vector3Ex.MagnitudeInDirection(rayPoint - dragAxisObj.transform.position,
                    GizmoCamera.transform.right + GizmoCamera.transform.up, true);
                // The sign comes from the ray's direction along the camera's view, and the same amount
                // goes to all three axes. Example: distanceFromAnchor 0.5 with multiplier 1 gives
                // (0.5, 0.5, 0.5).
                var scaleSign = Vector3.Dot(ray.direction, GizmoCamera.transform.forward) > 0 ? 1 : -1;
                var scaleDelta = Vector3.one * scaleSign * distanceFromAnchor * scaleMultiplier;
                //만약 Target2D라면 100분의 1로 줄인다.
                if (gizmo.IsTarget2D)
                {
                    scaleDelta *= 0.01f;
                }
                universalStateBroker.UpdateLocalScale(prevTargetScale + scaleDelta);
            }
        }

        // 새로운 offset과 axis factor를 생성하지 않고 Axis Slider에서 사용하고 있는 offset을 이용해서 ray포인트의 종단점 결정
        // Point on ray → intersect Plane → intersect CrossPlane → positive/negative to HandlePos → scale
        // axisBox의 anchorpoint를 재활용하더라도 raypoint가 움직이므로 보정해줘야 한다.
        private void ApplyAxisScale(ref Vector3 rayPoint, PlaneInfo planeInfo, bool updateOffset)
        {
            Debug.Log("ApplyAxisScale");
            // The flag flips the second ray so it points at the cross plane, since Plane.Raycast
            // misses a ray heading away from the plane.
            var forward = IsForwardToCrossPlaneNormal(ref rayPoint, planeInfo, out var angle);
            var ray2 = new Ray(rayPoint, planeInfo.crossPlane.normal * (forward ? -1 : 1));
            var rayPoint2 = Vector3.zero;
            if (planeInfo.crossPlane.Raycast(ray2, out var distance2))
            {
                Debug.DrawLine(ray2.origin, ray2.GetPoint(distance2), Color.green, 3f);
                // rayPoint moved along the cross plane's normal until it lies on the cross plane.
                rayPoint2 = ray2.GetPoint(distance2);
                // 이동해야 할 기즈모축과 원본 위치의 거리인 offset 값을 보정하여 중심이 유지되는걸 방지
                if (updateOffset)
                {
                    // Example: an anchor at (0,0,0) and a first projected point at (2,0,0) give
                    // offset (-2,0,0), so the start point is (2,0,0). A later point at (3,0,0) is
                    // 1 away, and with scaleVector (1,0,0) and isPositive true the target gets its
                    // starting scale plus (1,0,0).
                    offset = gizmo.AnchorObject.transform.position - rayPoint2;
                    handleToAxisPointDistanceRatio =
                        Vector3.Distance(gizmo.AnchorObject.transform.position, rayPoint2) /
                        Vector3.Distance(gizmoHandle.transform.position, gizmo.AnchorObject.transform.position);
                }

                // handle이 axis 방향에 놓였는지 판단
                var positive = IsAxisDir(ref rayPoint2, gizmo.AnchorObject.transform.position - offset, planeInfo,
                    out var angle2);
                isPositive = positive;
                // DeltaRatio returns the distance from the drag start point, signed by isPositive.
                var scaleDelta = scaleVector * DeltaRatio(gizmo.AnchorObject.transform.position, ref rayPoint2);
                //만약 Target2D라면 100분의 1로 줄인다.
                if (gizmo.IsTarget2D)
                {
                    scaleDelta *= 0.01f;
                }

                universalStateBroker.UpdateLocalScale(prevTargetScale + scaleDelta);
            }
            else
            {
                // The projection missed the cross plane, so the scale is left unchanged for this
                // event.
                Debug.LogWarning($"ApplyAxis angle : {angle}");
            }
        }

        /// <summary>
        /// Used when the drag plane lacks the drag axis. It projects like ApplyAxisScale but takes
        /// the sign from the unprojected rayPoint via IsPositiveToHandle, and it also passes the
        /// final delta to the handle's scale manager.
        /// </summary>
        private void ApplyAxisDistance(ref Vector3 rayPoint, PlaneInfo planeInfo, bool updateOffset)
        {
            Debug.Log("ApplyAxisDistance");
            var forward = IsForwardToCrossPlaneNormal(ref rayPoint, planeInfo, out var angle);
            var ray2 = new Ray(rayPoint, planeInfo.crossPlane.normal * (forward ? -1 : 1));
            if (planeInfo.crossPlane.Raycast(ray2, out var distance))
            {
                var rayPoint2 = ray2.GetPoint(distance);
                // 이동해야 할 기즈모축과 원본 위치의 거리인 offset 값을 보정하여 중심이 유지되는걸 방지
                if (updateOffset)
                {
                    offset = gizmo.AnchorObject.transform.position - rayPoint2;
                }

                // handle이 axis 방향에 놓였는지 판단
                var positive = IsPositiveToHandle(ref rayPoint, planeInfo,
                    gizmo.AnchorObject.transform.position - offset, out var angle2);
                isPositive = positive;

                var scaleDelta = scaleVector * ChangeRatio(ref rayPoint2);
                //만약 Target2D라면 100분의 1로 줄인다.
                if (gizmo.IsTarget2D)
                {
                    scaleDelta *= 0.01f;
                }
                universalStateBroker.UpdateLocalScale(prevTargetScale + scaleDelta);
                // Receives the delta after the 2D reduction, the same value the target scale gets.
                selectGizmoScaleMgr.ScaleUpdate(scaleDelta);
            }
        }
        private void UpdateHandlePosition(ref Vector3 rayPoint)
        {
            gizmoHandle.transform.position = rayPoint;
        }
        
        /// <summary>
        /// Returns every child of the grabbed collider's parent, the collider included, to unit
        /// scale, and puts the captured handle at local position (1,1,1).
        /// </summary>
        private void ResetAxisPartsScale(GameObject dragAxis)
        {
            foreach (Transform part in dragAxis.transform.parent)
            {
                part.localScale = Vector3.one;
            }
            gizmoHandle.transform.localPosition = Vector3.one;
        }

        /// <summary>
        /// Signed distance from the drag start point to axisPoint. It is 0 on the begin-drag event,
        /// because the offset was taken from that same point.
        /// </summary>
        private float ChangeRatio(ref Vector3 axisPoint)
        {
            return Vector3.Distance(gizmo.AnchorObject.transform.position - offset, axisPoint) * (isPositive ? 1 : -1);
        }

        /// <summary>
        /// Same measure as ChangeRatio but taken from a given reference point; passing the anchor
        /// makes the two equal.
        /// </summary>
        private float DeltaRatio(Vector3 referencePoint, ref Vector3 axisPoint)
        {
            return Vector3.Distance(referencePoint - offset, axisPoint) * (isPositive ? 1 : -1);
        }
    }
}
