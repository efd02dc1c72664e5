/*
 * Drives hover highlighting and visibility for a transform gizmo built from x, y and z axis
 * objects plus a center object. Pointer handlers call ProcessPointerHover or
 * ProcessPointerNotHover, and both consult IsProcessing, set through SetProcessingState, to decide
 * whether the hovered object may replace ProcessingCollider. GetAxisType, GetAxisObject and
 * GetAxisObjectPart all resolve their answer from ProcessingCollider, so it must be set before
 * they run. Highlight colors are written onto the four shared axis materials and restored by
 * ResetAxisMaterials. HideOnParallelToCamera hides axes that point almost along a given direction.
 */
using Vallerio.SpaceMaker;
using System;
using UnityEngine;

namespace ContentStudio
{
    [CreateAssetMenu(fileName = "GizmoSelectorSO", menuName = "ScriptableObjects/GizmoSelectorSO", order = 1)]
    public class GizmoSelectorSO : ScriptableObject
    {
        [SerializeField]
        private Material xAxisMaterial;
        [SerializeField]
        private Material yAxisMaterial;
        [SerializeField]
        private Material zAxisMaterial;
        [SerializeField]
        private Material centerMaterial;

        /// <summary>
        /// Color written to the hovered axis materials; the four colors below are what
        /// ResetAxisMaterials restores.
        /// </summary>
        [SerializeField]
        [ColorHtmlProperty]
        private Color hoverColor;

        [SerializeField, DisplayWithoutEdit]
        private Color xAxisColor = Color.red;
        [SerializeField, DisplayWithoutEdit]
        private Color yAxisColor = Color.green;
        [SerializeField, DisplayWithoutEdit]
        private Color zAxisColor = Color.blue;
        [SerializeField, DisplayWithoutEdit]
        private Color centerColor = new Color(215, 220, 225, 255);

        [SerializeField]
        private LayerMask layerMaskForGizmo;

        /// <summary>
        /// Cutoff on the absolute dot product in HideOnParallelToCamera. At 0.95 an axis within
        /// about 18 degrees of the direction is hidden, whichever way along it the axis points.
        /// </summary>
        [SerializeField, Range(0, 1)]
        private float threshold = 0.95f;

        /// <summary>
        /// While true, hover and unhover leave ProcessingCollider alone, so the axis under an
        /// active operation stays selected and highlighted even if the pointer moves off it.
        /// </summary>
        public bool IsProcessing { get; private set; }
        public GameObject ProcessingCollider { get; private set; }

        /// <summary>
        /// targetGO defaults to null, so SetProcessingState(false) also clears the locked collider.
        /// </summary>
        public void SetProcessingState(bool isProcessing, GameObject targetGO = null)
        {
            IsProcessing = isProcessing;
            ProcessingCollider = targetGO;
        }

        public void ProcessPointerHover(GizmoParts parts, GameObject hitObject)
        {
            // Only an idle gizmo follows the pointer; during processing, the locked collider
            // decides which axis lights up, not hitObject.
            if (!IsProcessing)
            {
                ProcessingCollider = hitObject;
            }

            GizmoAxis axisType = GetAxisType(parts);

            switch (axisType)
            {
                case GizmoAxis.X_AXIS:
                    xAxisMaterial.color = hoverColor;
                    break;
                case GizmoAxis.Y_AXIS:
                    yAxisMaterial.color = hoverColor;
                    break;
                case GizmoAxis.Z_AXIS:
                    zAxisMaterial.color = hoverColor;
                    break;
                // ALL is the fallback for a hit on none of the three axes, so the whole gizmo
                // lights up, including the center.
                case GizmoAxis.ALL:
                    xAxisMaterial.color = hoverColor;
                    yAxisMaterial.color = hoverColor;
                    zAxisMaterial.color = hoverColor;
                    centerMaterial.color = hoverColor;
                    break;
            }
        }

        public void ProcessPointerNotHover()
        {
            if (!IsProcessing)
            {
                ProcessingCollider = null;
            }

            // Restores all four materials whatever axis was lit, even during processing.
            ResetAxisMaterials();
        }

        public void ResetAxisMaterials()
        {
            xAxisMaterial.color = xAxisColor;
            yAxisMaterial.color = yAxisColor;
            zAxisMaterial.color = zAxisColor;
            centerMaterial.color = centerColor;
        }

        /// <summary>
        /// Checks Y, then Z, then X. The first axis whose object is ProcessingCollider itself, or
        /// is matched by FindInParent from it, wins, and anything else counts as ALL.
        /// ProcessingCollider must not be null here.
        /// </summary>
        public GizmoAxis GetAxisType(GizmoParts parts)
        {
            if (ProcessingCollider.transform.FindInParent(parts.yAxisObject)
                || ProcessingCollider.transform.gameObject == parts.yAxisObject)
            {
                return GizmoAxis.Y_AXIS;
            }
            else if (ProcessingCollider.transform.FindInParent(parts.zAxisObject)
                || ProcessingCollider.transform.gameObject == parts.zAxisObject)
            {
                return GizmoAxis.Z_AXIS;
            }
            else if (ProcessingCollider.transform.FindInParent(parts.xAxisObject)
                || ProcessingCollider.transform.gameObject == parts.xAxisObject)
            {
                return GizmoAxis.X_AXIS;
            }

            return GizmoAxis.ALL;
        }

        /// <summary>
        /// Mirrors GetAxisType in the same Y, Z, X order but returns the matching object, with
        /// centerObject taking the place of ALL.
        /// </summary>
        public GameObject GetAxisObject(GizmoParts parts)
        {
            if (ProcessingCollider.transform.FindInParent(parts.yAxisObject)
                || ProcessingCollider.transform.gameObject == parts.yAxisObject)
            {
                return parts.yAxisObject;
            }
            else if (ProcessingCollider.transform.FindInParent(parts.zAxisObject)
                || ProcessingCollider.transform.gameObject == parts.zAxisObject)
            {
                return parts.zAxisObject;
            }
            else if (ProcessingCollider.transform.FindInParent(parts.xAxisObject)
                || ProcessingCollider.transform.gameObject == parts.xAxisObject)
            {
                return parts.xAxisObject;
            }

            return parts.centerObject;
        }

        public GameObject GetAxisObjectPart(AxisPart axisPart, GizmoParts parts)
        {
            GameObject axisPartGO = null;

            // Searches below the selected axis object. When several bridges carry the same part,
            // the last one found is returned; when none does, the result is null.
            foreach (GizmoPointerEventBridge eventBridge in GetAxisObject(parts).GetComponentsInChildren<GizmoPointerEventBridge>())
            {
                if (eventBridge.Part == axisPart)
                {
                    axisPartGO = eventBridge.gameObject;
                }
            }

            return axisPartGO;
        }

        public void HideOnParallelToCamera(GizmoType type, Transform gizmoTf, GizmoParts parts, Space space, Vector3 rhs)
        {
            Vector3 xAxis;
            Vector3 yAxis;
            Vector3 zAxis;

            // Scale gizmos always use the gizmo's own axes. Other gizmo types use them only in
            // Space.Self and use world axes otherwise.
            bool isLocal = space == Space.Self || type == GizmoType.Scale;
            xAxis = isLocal ? gizmoTf.right : Vector3.right;
            yAxis = isLocal ? gizmoTf.up : Vector3.up;
            zAxis = isLocal ? gizmoTf.forward : Vector3.forward;

            // Example, with rhs a unit vector: an axis at 10 degrees to it gives |cos 10°| ≈ 0.985
            // > 0.95 and is hidden, while at 30 degrees 0.866 keeps it shown. The center object is
            // never toggled here.
            var isParallel = Math.Abs(Vector3.Dot(xAxis, rhs)) > threshold;
            parts.xAxisObject.SetActive(!isParallel);

            isParallel = Math.Abs(Vector3.Dot(yAxis, rhs)) > threshold;
            parts.yAxisObject.SetActive(!isParallel);

            isParallel = Math.Abs(Vector3.Dot(zAxis, rhs)) > threshold;
            parts.zAxisObject.SetActive(!isParallel);
        }
    }
}
