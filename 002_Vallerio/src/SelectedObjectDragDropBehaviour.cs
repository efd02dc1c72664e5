/*
 * Runs drag-and-drop selection as a state machine with unselected, selected and no-selection
 * states. Pointer events come in through UpdateSelectedObjectComponent. A left click with the
 * Select gizmo stores the clicked object as waitingObject, which UnSelectedState then picks up and
 * hands to SelectedState. A left click while selected tries to drop the object and returns to
 * unselected if the drop area is valid. A right click rotates the selection. The states read tags,
 * the layer and the offsets back through the internal properties.
 */
using Vallerio.SpaceMaker;
using UnityEngine;
using UnityEngine.EventSystems;


public class SelectedObjectDragDropBehaviour : MPStateMachine
{
    [HideInInspector] public UnSelectedState unSelectedState;
    [HideInInspector] public SelectedState selectedState;
    [HideInInspector] public NotSelectionState notSelectionState;
    [SerializeField] private string destinationTag = "drag";
    [SerializeField] private string dropAreaTag = "DropArea";
    [SerializeField] private string dropLayer = "DropArea";
    [SerializeField] private Material isNotDropMaterial;

    internal string DestinationTag { get { return destinationTag; } }
    internal string DropAreaTag { get { return dropAreaTag; } }
    internal string DropLayer { get { return dropLayer; } }
    internal Material IsNotDropMaterial { get { return isNotDropMaterial; } }
    /// <summary>
    /// AreaOffset widens the drop probes beyond the object's bounds. movingOffset is the height at
    /// which a dragged object hovers.
    /// </summary>
    internal float AreaOffset { get => 0.05f; }
    internal float movingOffset { get => 0.25f; }
    internal GizmoType CurrentGizmoType { get { return currentGizmoType; } }
    internal GameObject WaitingObject { get { return waitingObject; } }
    private GizmoType currentGizmoType;
    private GameObject waitingObject;

    /// <summary>
    /// The states are built here because each one casts this machine to reach its fields.
    /// GetInitialState returns null if it is asked before Awake.
    /// </summary>
    private void Awake()
    {
        unSelectedState = new UnSelectedState(this);
        selectedState = new SelectedState(this);
        notSelectionState = new NotSelectionState(this);
    }

    protected override MPBaseState GetInitialState()
    {
        return unSelectedState;
    }

    internal void UpdateGizmoType(GizmoType type)
    {
        currentGizmoType = type;
    }

    internal void ChangeSelectedObject(GameObject go)
    {
        waitingObject = go;
    }

    internal void RemoveSelectedObject()
    {
        waitingObject = null;
    }

    internal void UpdateSelectedObjectComponent(SelectedObjectComponent component)
    {
        // While NotSelectionState is current, no click has any effect.
        if (component.pointerEventData == null) return;
        if (currentState is NotSelectionState) return;

        switch (component.pointerEventData.button)
        {
            case PointerEventData.InputButton.Left:
                if (currentState is SelectedState)
                {
                    selectedState.IsIntoDropArea();
                }
                else if(currentGizmoType == GizmoType.Select)
                {
                    GameObject target = component.TargetObject;
                    // A clicked mesh stands for its parent, so the parent is what gets dragged.
                    // This needs the renderer's transform to have a parent.
                    if(target.TryGetComponent(out Renderer renderer))
                    {
                        target = renderer.transform.parent.gameObject;
                    }

                    ChangeSelectedObject(target);

                }
                break;
            case PointerEventData.InputButton.Right:
                // A right click works in both remaining states. SelectedObjectTurnRight returns
                // early when nothing is selected.
                selectedState.SelectedObjectTurnRight();
                break;
        }
    }
}
