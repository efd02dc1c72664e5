/*
 * Connects UIViewModel callbacks to scene work: creating the grid floor plane, spawning furniture
 * from FurnitureSO inside a "Base_" parent under droppedObject, and passing selections to the
 * SelectedObjectDragDropBehaviour on the same GameObject. Start fetches that behaviour before
 * EventBinding, because every bound callback uses it. While the component is enabled, it also
 * observes InteractionEnv for the selected component and the gizmo type and forwards both.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using ContentStudio;
using Vallerio.SpaceMaker;

public class SceneControllerBehaviour : InjectorBehaviour
{
    [SerializeField]
    private GameObject plane;

    [SerializeField]
    private FurnitureSO furnitureSO;

    [SerializeField]
    private GameObject droppedObject;

    private GameObject gridPlane;

    private SelectedObjectDragDropBehaviour selectedDragDrop;

    #region Inject Component
    [DI(DIScope.Scene, DIComponent.Gizmo)]
    private UIViewModel UIViewModel { get; }
    [DI(DIScope.Scene, DIComponent.Gizmo)]
    private InteractionEnv InteractionEnv { get; }
    #endregion

    private void Start()
    {
        selectedDragDrop = GetComponent<SelectedObjectDragDropBehaviour>();
        EventBinding();
        UIViewModel.Start(furnitureSO.GetObjectCount);
    }

    private void OnEnable()
    {
        InteractionEnv.SelectedComponent.AddObserver(this, OnSelectedComponent);
        InteractionEnv.CurrentGizmoType.AddObserver(this, OnChangeGizmoType);
    }

    private void OnDisable()
    {
        InteractionEnv.SelectedComponent.RemoveAllObserver(this);
        InteractionEnv.CurrentGizmoType.RemoveAllObserver(this);
    }

    private void EventBinding()
    {
        UIViewModel.OnCreateGridArea = (GridInformation gridInfo) => {
            CreateGridPlane(gridInfo);
        };

        UIViewModel.OnCreateObject = (int objectIndex) => {
            GameObject obj = furnitureSO.GetObejct(objectIndex);
            // obj is the prefab asset from FurnitureSO, so the tag is set on the asset itself; an
            // index past the end yields null, and this line throws.
            obj.tag = selectedDragDrop.DestinationTag;

            var newRealObject = new GameObject($"Base_{obj.name}");
            newRealObject.tag = selectedDragDrop.DestinationTag;
            var inst = Instantiate(obj, this.transform.position, Quaternion.identity);

            var col = inst.GetComponent<MeshCollider>();
            // Unity requires a MeshCollider to be convex before it can act as a trigger; a prefab
            // without a MeshCollider throws here.
            col.convex = true;
            col.isTrigger = true;

            // Bounds are read from the new instance in the scene.
            var meshrenderBoundInfo = inst.GetComponent<Renderer>().bounds;
            Vector3 currentObjectPosition = inst.transform.position;

            Vector3 meshrenderCenter = meshrenderBoundInfo.center;
            // The wrapper sits on y = 0 at the horizontal offset from the instance's pivot to its
            // bounds center; e.g. pivot (5,0,5) and center (5.5,1,4) give (0.5,0,-1).
            newRealObject.transform.position = new Vector3(meshrenderCenter.x - currentObjectPosition.x, 0, meshrenderCenter.z - currentObjectPosition.z);

            // 원점에 존재하는 오브젝트의 경우 extents를 포함해서 y 포지션을 지정해준다.
            float yPos = (meshrenderCenter.y == 0) ? meshrenderBoundInfo.extents.y : currentObjectPosition.y;
            // Example: a center at y = 0 with extents.y = 0.8 moves the instance to y = 0.8; a
            // center at any other height keeps the current y.
            inst.transform.position = new Vector3(currentObjectPosition.x, yPos, currentObjectPosition.z);

            // SetParent keeps world positions, so neither object moves when it is parented.
            inst.transform.SetParent(newRealObject.transform);
            newRealObject.transform.SetParent(this.droppedObject.transform);

            selectedDragDrop.ChangeSelectedObject(newRealObject);
        };

        UIViewModel.OnSelectionObjectChanged = (Transform selectedObject) => {
            if (selectedObject.CompareTag(selectedDragDrop.DestinationTag))
            {
                GameObject go = selectedObject.gameObject;

                // A selected object with a Renderer is treated as the mesh instance, so its
                // parent, the wrapper OnCreateObject builds, is selected instead.
                if (selectedObject.GetComponent<Renderer>() != null)
                {
                    go = selectedObject.parent.gameObject;
                }

                selectedDragDrop.ChangeSelectedObject(go);
            }
        };
    }

    private void CreateGridPlane(GridInformation gridInfo)
    {
        Vector3 worldMaxPosition = gridInfo.worldMaxPosition;
        // Example: offSet (0,0,0) and worldMaxPosition (10,y,10) place the plane at (5, 0.005, 5);
        // width 10 with cellSize 1 gives an x scale of 1.
        worldMaxPosition.y = 0.01f;

        float sizeOffset = 0.1f;
        float width = gridInfo.width * gridInfo.cellSize * sizeOffset;
        float height = gridInfo.height * gridInfo.cellSize * sizeOffset;
        // The scale is set on the template before it is copied; each call makes a new plane, and
        // gridPlane keeps only the latest one.
        plane.transform.localScale = new Vector3(width, 0.01f, height);

        // Placed halfway between the grid's origin (offSet) and its far corner.
        gridPlane = Instantiate(plane, (gridInfo.offSet + worldMaxPosition) * 0.5f, Quaternion.identity);
        // sharedMaterial changes the material for every renderer that uses it.
        gridPlane.GetComponent<Renderer>().sharedMaterial.color = Color.gray;
    }

    private void OnSelectedComponent(BaseComponent component)
    {
        // Only a non-null SelectedObjectComponent whose target carries the destination tag reaches
        // the drag-drop behaviour.
        if (component == null)
        {
            return;
        }

        if (!component.TargetObject.CompareTag(selectedDragDrop.DestinationTag))
        {
            return;
        }

        if (component is SelectedObjectComponent)
        {
            selectedDragDrop.UpdateSelectedObjectComponent((SelectedObjectComponent)component);
        }
    }

    private void OnChangeGizmoType(GizmoType type)
    {
        selectedDragDrop.UpdateGizmoType(type);
    }
}
