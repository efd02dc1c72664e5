/*
 * Places a transform gizmo on the selected object and keeps it in step with the shared interaction
 * state. Observers registered in OnEnable react to changes of the current gizmo type and of the
 * selected component. A selection copies the target's pose to this transform and shows the handle
 * set for the current type, while an empty selection hides everything. Update rescales the gizmo
 * each frame by camera distance so it keeps a steady on-screen size. ConfigPlane builds the
 * drag-plane data for a grabbed axis and highlights that axis box.
 */
using UnityEngine;

namespace Vallerio.SpaceMaker
{
    public class GizmoBehaviour : InjectorBehaviour
    {
        [SerializeField] private GameObject anchorObject;
        [SerializeField] private GameObject positionGizmo;
        [SerializeField] private GameObject rotationGizmo;
        [SerializeField] private GameObject scaleGizmo;

        [SerializeField] private GameObject xAxisBox;
        [SerializeField] private GameObject yAxisBox;
        [SerializeField] private GameObject zAxisBox;

        [SerializeField] private Camera mainCamera;
        [SerializeField] private LayerMask layerMaskForPlane;

        /// <summary>
        /// Camera distance to the world origin taken in Awake; MaintainGizmoSize treats this
        /// distance as the one at which the gizmo's scale is one.
        /// </summary>
        private float initialCamDist;
        
        /// <summary>
        /// Object the gizmo follows. It is set from the selected component and is null when nothing
        /// is selected, which stops resizing and transform updates.
        /// </summary>
        [SerializeField, DisplayWithoutEdit] private GameObject targetObject;
        
        [SerializeField] private DebugDrawer debugDrawer;
        /// <summary>
        /// Read once in Awake, so enabling or disabling the DebugDrawer later does not change
        /// whether ConfigPlane draws.
        /// </summary>
        private bool debugDrawerEnabled;

        private void Awake()
        {
            // Replaces any camera set in the inspector with Camera.main.
            mainCamera = Camera.main;
            initialCamDist = Vector3.Distance(mainCamera.transform.position, Vector3.zero);
            debugDrawer = GetComponent<DebugDrawer>();
            debugDrawerEnabled = debugDrawer.enabled;
        }

        private void OnEnable()
        {
            InteractionEnv.CurrentGizmoType.AddObserver(this, OnChangeGizmoType);
            // A second observer on the same value, so a type change both switches the visible
            // handles and realigns this transform.
            InteractionEnv.CurrentGizmoType.AddObserver(this,UpdateGizmoTransform);
            InteractionEnv.SelectedComponent.AddObserver(this, OnSelectedComponent);
        }

        private void OnDisable()
        {
            InteractionEnv.SelectedComponent.RemoveAllObserver(this);
            InteractionEnv.CurrentGizmoType.RemoveAllObserver(this);
        }

        [DI(scope: DIScope.Inject, component: DIComponent.Gizmo)]
        InteractionEnv InteractionEnv { get; }

        private void Update()
        {
            MaintainGizmoSize();
        }

        /// <summary>
        /// Highlights the grabbed axis box and finds which named plane collider lies between the
        /// main camera and the anchor. It then packs the anchor position, axis direction, drag
        /// plane and cross plane for that axis into a PlaneInfo.
        /// </summary>
        public PlaneInfo ConfigPlane(GizmoType gizmoType, GizmoAxis gizmoAxis, Camera rayCamera)
        {
            var anchorTr = anchorObject.transform;
            ActiveAxisBox(gizmoType, gizmoAxis);
            // Default used when the ray hits no collider on layerMaskForPlane.
            var planeAxis = PlaneAxis.XZ;
            // Ray from the camera straight at the anchor, limited to the far clip distance; the
            // first plane collider it meets tells which plane faces the camera.
            var ray = new Ray(mainCamera.transform.position, (anchorTr.position - mainCamera.transform.position).normalized);
            if (Physics.Raycast(ray, out var hit, mainCamera.farClipPlane, layerMaskForPlane))
            {
                planeAxis = HitPlane(ref hit);
            }
            else
            {
                Debug.LogWarning("ConfigPlane Raycast FAIL");
                // 기즈모 자장이랑 캐릭터 VFX랑 겹쳐서 생김
            }

            Debug.Log($"ConfigPlane : {InteractionEnv.CurrentGizmoType.Value} / {gizmoAxis} / {planeAxis}");
            var planeInfo = new PlaneInfo()
            {
                planeAxis = planeAxis,
                position = anchorTr.transform.position,
                axixDir = GizmoUtil.GetAxisDir(InteractionEnv.CurrentGizmoType.Value, gizmoAxis, anchorTr),
                plane = GizmoUtil.GetPlane(InteractionEnv.CurrentGizmoType.Value, gizmoAxis, planeAxis, anchorTr),
                crossPlane = GizmoUtil.GetCrossPlane(InteractionEnv.CurrentGizmoType.Value, gizmoAxis, planeAxis, anchorTr)
            };
            // Draws both planes around the position gizmo, each plane's normal paired with the
            // other's.
            if (debugDrawerEnabled)
            {
                debugDrawer.DrawPlane(this,
                    new DebugDrawer.DrawPlaneEventArgs(planeInfo.plane.normal, planeInfo.crossPlane.normal,
                        positionGizmo.transform.position, Color.red, 5f));
                debugDrawer.DrawPlane(this,
                    new DebugDrawer.DrawPlaneEventArgs(planeInfo.crossPlane.normal, planeInfo.plane.normal,
                        positionGizmo.transform.position, Color.blue, 5f));
            }

            return planeInfo;
        }

        /// <summary>
        /// Chooses the plane from the hit collider's name, compared in upper case. Example: a
        /// collider named "xy_plane" becomes "XY_PLANE" and gives XY. Any name starting with
        /// neither XY nor YZ gives XZ.
        /// </summary>
        private PlaneAxis HitPlane(ref RaycastHit hit)
        {
            PlaneAxis planeAxis;
            var hitName = hit.collider.gameObject.name.ToUpper();
            if (hitName.StartsWith(PlaneAxis.XY.ToString()))
            {
                planeAxis = PlaneAxis.XY;
            }
            else if (hitName.StartsWith(PlaneAxis.YZ.ToString()))
            {
                planeAxis = PlaneAxis.YZ;
            }
            else
            {
                planeAxis = PlaneAxis.XZ;
            }

            return planeAxis;
        }

        /// <summary>
        /// Shows at most one of the three axis boxes for the grabbed axis and hides the others; any
        /// other axis value or gizmo type hides all three.
        /// </summary>
        private void ActiveAxisBox(GizmoType gizmoType, GizmoAxis gizmoAxis)
        {
            switch (gizmoType)
            {
                case GizmoType.Position:
                    if (gizmoAxis == GizmoAxis.X_AXIS)
                    {
                        xAxisBox.SetActive(true);
                        yAxisBox.SetActive(false);
                        zAxisBox.SetActive(false);
                    }
                    else if (gizmoAxis == GizmoAxis.Y_AXIS)
                    {
                        xAxisBox.SetActive(false);
                        yAxisBox.SetActive(true);
                        zAxisBox.SetActive(false);
                    }
                    else if (gizmoAxis == GizmoAxis.Z_AXIS)
                    {
                        xAxisBox.SetActive(false);
                        yAxisBox.SetActive(false);
                        zAxisBox.SetActive(true);
                    }
                    else
                    {
                        xAxisBox.SetActive(false);
                        yAxisBox.SetActive(false);
                        zAxisBox.SetActive(false);
                    }

                    break;
                case GizmoType.Rotation:
                    // For Rotation the mapping is shifted: Y_AXIS shows the x box, Z_AXIS the y
                    // box and X_AXIS the z box.
                    if (gizmoAxis == GizmoAxis.Y_AXIS)
                    {
                        xAxisBox.SetActive(true);
                        yAxisBox.SetActive(false);
                        zAxisBox.SetActive(false);
                    }
                    else if (gizmoAxis == GizmoAxis.Z_AXIS)
                    {
                        xAxisBox.SetActive(false);
                        yAxisBox.SetActive(true);
                        zAxisBox.SetActive(false);
                    }
                    else if (gizmoAxis == GizmoAxis.X_AXIS)
                    {
                        xAxisBox.SetActive(false);
                        yAxisBox.SetActive(false);
                        zAxisBox.SetActive(true);
                    }
                    else
                    {
                        xAxisBox.SetActive(false);
                        yAxisBox.SetActive(false);
                        zAxisBox.SetActive(false);
                    }

                    break;
                case GizmoType.Scale:
                    if (gizmoAxis == GizmoAxis.X_AXIS)
                    {
                        xAxisBox.SetActive(true);
                        yAxisBox.SetActive(false);
                        zAxisBox.SetActive(false);
                    }
                    else if (gizmoAxis == GizmoAxis.Y_AXIS)
                    {
                        xAxisBox.SetActive(false);
                        yAxisBox.SetActive(true);
                        zAxisBox.SetActive(false);
                    }
                    else if (gizmoAxis == GizmoAxis.Z_AXIS)
                    {
                        xAxisBox.SetActive(false);
                        yAxisBox.SetActive(false);
                        zAxisBox.SetActive(true);
                    }
                    else
                    {
                        xAxisBox.SetActive(false);
                        yAxisBox.SetActive(false);
                        zAxisBox.SetActive(false);
                    }

                    break;
                default:
                    xAxisBox.SetActive(false);
                    yAxisBox.SetActive(false);
                    zAxisBox.SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// Moves this transform onto the target. Only Rotation copies the target's rotation; the
        /// other types stay aligned with world axes. The unit scale set here is replaced on the
        /// next frame by MaintainGizmoSize.
        /// </summary>
        private void UpdateGizmoTransform(GizmoType type)
        {
            if (targetObject == null) return;

            
            if (type == GizmoType.Position || type == GizmoType.Scale)
            {
                transform.position = targetObject.transform.position;
                transform.rotation = Quaternion.identity;
                transform.localScale = Vector3.one;
            }
            else if (type == GizmoType.Rotation)
            {
                transform.position = targetObject.transform.position;
                transform.rotation = targetObject.transform.rotation;
                transform.localScale = Vector3.one;
            }
            else
            {
                transform.position = targetObject.transform.position;
                transform.rotation = Quaternion.identity;
                transform.localScale = Vector3.one;
            }
        }

        private void OnChangeGizmoType(GizmoType type)
        {
            // With nothing selected the type change is ignored, so handles do not appear without a
            // target; ShowGizmo replays the current type once a selection arrives.
            if (InteractionEnv.SelectedComponent.Value == null)
            {
                return;
            }

            // Exactly one of the three handle objects stays active for Position, Rotation and
            // Scale; Select and any other value hide the gizmo.
            switch (type)
            {
                case GizmoType.Position:
                    UpdateGizmoWithCollider(positionGizmo);
                    UpdateGizmoWithCollider(rotationGizmo, false);
                    UpdateGizmoWithCollider(scaleGizmo, false);
                    break;
                case GizmoType.Rotation:
                    UpdateGizmoWithCollider(positionGizmo, false);
                    UpdateGizmoWithCollider(rotationGizmo);
                    UpdateGizmoWithCollider(scaleGizmo, false);
                    break;
                case GizmoType.Scale:
                    UpdateGizmoWithCollider(positionGizmo, false);
                    UpdateGizmoWithCollider(rotationGizmo, false);
                    UpdateGizmoWithCollider(scaleGizmo);
                    break;
                case GizmoType.Select:
                default:
                    HideGizmo();
                    break;
            }
        }

        /// <summary>
        /// The gizmo moves onto the selected object and shows the current type's handles; with
        /// nothing selected it hides.
        /// </summary>
        private void OnSelectedComponent(BaseComponent component)
        {
            // A null component gives a null target. The check below uses Unity's null comparison,
            // so a destroyed target is also treated as no selection.
            targetObject = component?.TargetObject;
            if (targetObject == null)
            {
                HideGizmo();
                return;
            }

            // Pose first, then visibility, so the handles appear already placed at the target.
            UpdateGizmoTransform(InteractionEnv.CurrentGizmoType.Value);
            ShowGizmo();
        }

        private void ShowGizmo()
        {
            anchorObject.SetActive(true);
            // The anchor is activated before the type's handle set is chosen.
            OnChangeGizmoType(InteractionEnv.CurrentGizmoType.Value);
        }

        private void HideGizmo()
        {
            // Hides the anchor and all three handle sets, whatever the current type.
            anchorObject.SetActive(false);
            UpdateGizmoWithCollider(positionGizmo, false);
            UpdateGizmoWithCollider(rotationGizmo, false);
            UpdateGizmoWithCollider(scaleGizmo, false);
        }

        private void UpdateGizmoWithCollider(GameObject gizmoObject, bool isEnable = true)
        {
            gizmoObject.SetActive(isEnable);
        }
        
        /// <summary>
        /// Scales the whole gizmo by the ratio of the current camera-to-target distance to
        /// initialCamDist. Example: initialCamDist 10 with the camera 25 away from the target gives
        /// scale 2.5, so the gizmo keeps about the same size on screen.
        /// </summary>
        private void MaintainGizmoSize()
        {
            // Unity's implicit bool check is false for both null and destroyed targets.
            if ( !targetObject)
            {
                return;
            }
            
            float currentSize = Vector3.Distance(mainCamera.transform.position, targetObject.transform.position);
            float sizeRatio = currentSize / initialCamDist;
            transform.transform.localScale = Vector3.one * sizeRatio;
        }
    }
}
