using UnityEngine;
using UnityEngine.EventSystems;

namespace Vallerio.SpaceMaker
{
    /// <summary>
    /// Wraps a hit gizmo handle as a Gizmo component that acts on the object the selection already
    /// holds. Hovering tints the handle's axis; dragging it moves, scales or turns that object along
    /// the axis, on the plane the gizmo picks when the drag begins.
    /// </summary>
    public class GizmoComponent : BaseComponent
    {
        private readonly InteractionEnv interactionEnv;
        private readonly GameObject handleObject;
        private readonly GizmoSelector gizmoSelector;
        private readonly GizmoBehaviour gizmoBehaviour;
        private readonly GizmoType gizmoType;
        private readonly GizmoAxis gizmoAxis;

        private PlaneInfo planeInfo;
        private Vector3 beginAxisPoint;
        private Vector3 beginPosition;
        private Vector3 beginScale;

        /// <summary>
        /// The handle belongs to the gizmo sitting on the selected object, so that object stays the
        /// target while the handle is selected.
        /// </summary>
        public GizmoComponent(ref RaycastHit hit, Camera mainCamera, InteractionEnv interactionEnv) : base(
            hit.collider.gameObject, mainCamera, ComponentType.Gizmo)
        {
            TargetObject = interactionEnv.SelectedComponent.Value.TargetObject;
            this.interactionEnv = interactionEnv;
            handleObject = hit.collider.gameObject;
            gizmoSelector = handleObject.GetComponentInParent<GizmoSelector>();
            gizmoBehaviour = handleObject.GetComponentInParent<GizmoBehaviour>();
            gizmoType = interactionEnv.CurrentGizmoType.Value;
            gizmoSelector.UpdateGizmoAxes(gizmoType);
            gizmoAxis = gizmoSelector.FindAxis(handleObject);
        }

        /// <summary>
        /// The copy keeps only the target, which is all a status change needs: a press on a handle
        /// always selects a new component before a drag.
        /// </summary>
        internal GizmoComponent(GizmoComponent other) : base(other)
        {
        }

        public override void ProcessPointerHover()
        {
            gizmoSelector.ProcessPointerHover(handleObject);
        }

        public override void ProcessPointerNotHover()
        {
            gizmoSelector.ProcessPointerNotHover();
        }

        /// <summary>
        /// The plane and the starting point are taken once; every later event is measured from them,
        /// so the object does not jump to the pointer. A turn already follows this event's delta.
        /// </summary>
        public override void ProcessBeginDrag(PointerEventData eventData)
        {
            planeInfo = gizmoBehaviour.ConfigPlane(gizmoType, gizmoAxis, MainCamera);
            beginPosition = TargetObject.transform.position;
            beginScale = TargetObject.transform.localScale;
            ProjectToAxis(eventData, out beginAxisPoint);
            ApplyDrag(eventData);
        }

        public override void ProcessDrag(PointerEventData eventData)
        {
            ApplyDrag(eventData);
        }

        /// <summary>
        /// The selection is posted again, so the gizmo moves onto the object where the drag left it.
        /// </summary>
        public override void ProcessEndDrag(PointerEventData eventData)
        {
            ApplyDrag(eventData);
            interactionEnv.SelectedComponent.DirectInvoke(this);
        }

        private void ApplyDrag(PointerEventData eventData)
        {
            switch (gizmoType)
            {
                case GizmoType.Position:
                    if (ProjectToAxis(eventData, out var positionPoint))
                    {
                        TargetObject.transform.position = beginPosition + positionPoint - beginAxisPoint;
                    }
                    break;
                case GizmoType.Scale:
                    if (ProjectToAxis(eventData, out var scalePoint))
                    {
                        var scaleDelta = GizmoUtil.GetAxisDir(gizmoAxis) * Vector3.Dot(scalePoint - beginAxisPoint, planeInfo.axixDir);
                        TargetObject.transform.localScale = beginScale + scaleDelta;
                    }
                    break;
                case GizmoType.Rotation:
                    Rotate(eventData);
                    break;
            }
        }

        /// <summary>
        /// The pointer's ray meets the drag plane, and that point is carried along the cross plane's
        /// normal onto the cross plane, which holds the axis.
        /// </summary>
        private bool ProjectToAxis(PointerEventData eventData, out Vector3 axisPoint)
        {
            var ray = MainCamera.ScreenPointToRay(eventData.position);
            var raycastHit = planeInfo.plane.Raycast(ray, out var distance);
            axisPoint = planeInfo.crossPlane.ClosestPointOnPlane(ray.GetPoint(distance));
            return raycastHit;
        }

        /// <summary>
        /// Each event turns the object by the pointer's delta measured along the axis crossed with the
        /// direction to the camera. The sign follows the side of the pivot the pointer is on, so
        /// dragging the same way turns the ring consistently on both halves.
        /// </summary>
        private void Rotate(PointerEventData eventData)
        {
            var pivot = planeInfo.position;
            var facingNormal = (MainCamera.transform.position - pivot).normalized;
            var projected = Vector3.Cross(planeInfo.axixDir, facingNormal);
            var ray = MainCamera.ScreenPointToRay(eventData.position);
            new Plane(facingNormal, pivot).Raycast(ray, out var distance);
            var facingPoint = ray.GetPoint(distance);
            var farHalf = Vector3.Dot(planeInfo.axixDir, facingNormal) * Vector3.Dot(facingPoint - pivot, planeInfo.axixDir) > 0;
            var rotateAmount = Vector3Ex.MagnitudeInDirection(eventData.delta, projected, true) * (farHalf ? -1 : 1);
            TargetObject.transform.Rotate(planeInfo.axixDir, rotateAmount, Space.World);
        }
    }
}
