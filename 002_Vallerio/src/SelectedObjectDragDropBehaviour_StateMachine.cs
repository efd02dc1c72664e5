/*
 * Holds the three states used by SelectedObjectDragDropBehaviour. UnSelectedState waits for
 * sm.WaitingObject, lifts that object under the mouse, hands it to
 * SelectedState.ChangeSelectedObject and switches state. SelectedState adds a gravity-free
 * Rigidbody and a trigger relay to the object's renderer so it can track contact with
 * destination-tagged colliders. Each frame it makes the object follow the mouse and swaps in the
 * not-drop material where placement fails. Backspace destroys the object. On exit, SelectedState
 * sets the object down at height 0 and removes what it added. NotSelectionState only calls its
 * base.
 */
using Vallerio.SpaceMaker;
using UnityEngine;

/// <summary>
/// A passive state: the behaviour ignores pointer input while this state is current.
/// </summary>
public class NotSelectionState : MPBaseState
{
    public NotSelectionState(MPStateMachine stateMachine) : base("NotSelectionState", stateMachine) { }

    public override void Enter()
    {
        base.Enter();
    }

    public override void Exit()
    {
        base.Exit();
    }
}

public class SelectedState : MPBaseState
{
    private readonly SelectedObjectDragDropBehaviour sm;
    private GameObject selectedObject;
    private Renderer selectedRenderer;
    private Material selectedMaterial;
    private SelectedObjectBehaviour selectedObjectBehaviour;
    private Rigidbody selectedObjectRigidbody;
    private bool isColliderTrigger;

    public GameObject SelectedObject { get => selectedObject; }

    public SelectedState(MPStateMachine stateMachine) : base("Selected", stateMachine) 
    {
        sm = (SelectedObjectDragDropBehaviour)stateMachine;
    }

    public override void Enter()
    {
        base.Enter();
    }

    public override void UpdateLogic()
    {
        base.UpdateLogic();
        if (selectedObject != null)
        {
            // GetKey is true on every frame the key is held, not only on the press frame.
            if (Input.GetKey(KeyCode.Backspace))
            {
                sm.GameObjectDestroy(selectedObject);
                sm.ChangeState(sm.unSelectedState);
            }
            else
            {
                bool isDrop = IsDroppedOnDropAreaObject();
                // The original material shows only when no destination collider is touching and
                // all four drop probes succeed. Otherwise IsNotDropMaterial is shown.
                UpdateSelectedObjectMaterial(isColliderTrigger == false && isDrop);

                bool isMove = (isColliderTrigger == true) || (isColliderTrigger == false && isDrop == false) || (isDrop == true);
                UpdateSelectedObjectTransform(isMove);
            }
        }
    }

    public override void OnDrawGizmos()
    {
        base.OnDrawGizmos();
        if (selectedRenderer != null)
        {
            Gizmos.DrawWireCube(selectedRenderer.bounds.center, selectedRenderer.bounds.size);
        }
    }

    public override void Exit()
    {
        base.Exit();
        // The object is placed at the mouse, at height 0, before ResetSelectedObject clears
        // selectedObject, which this call needs.
        UpdateSelectedObjectTransform(false);
        ResetSelectedObject();
    }

    internal void IsIntoDropArea()
    {
        if (IsDroppedOnDropAreaObject())
        {
            sm.ChangeState(sm.unSelectedState);
        }
    }

    internal void ChangeSelectedObject(GameObject go)
    {
        selectedObject = go;
        // The first Renderer found in go or its children is used. Both added components go onto
        // that renderer's GameObject, so trigger events come from the mesh object rather than from
        // go itself.
        selectedRenderer = selectedObject.GetComponentInChildren<Renderer>();
        selectedMaterial = selectedRenderer.material;

        // Unity sends trigger messages only when one of the two colliders has a Rigidbody. Gravity
        // is off so that the object does not fall.
        selectedObjectRigidbody = selectedRenderer.gameObject.AddComponent<Rigidbody>();
        selectedObjectRigidbody.useGravity = false;
        selectedObjectBehaviour = selectedRenderer.gameObject.AddComponent<SelectedObjectBehaviour>();
        // The observer is keyed by this state so that ResetSelectedObject can remove it. Only
        // colliders tagged DestinationTag change the flag.
        selectedObjectBehaviour.isTriggerEnter.AddObserver(this, (isTrigger, collider) =>
        {
            if (collider == null) return;
            if (collider.CompareTag(sm.DestinationTag) == false) return;
            isColliderTrigger = isTrigger;
        });
    }

    internal void SelectedObjectTurnRight()
    {
        if (selectedObject == null) return;
        // This adds 90 degrees to the world Euler y. For example, y = 270 becomes 360, which is
        // the same as 0.
        selectedObject.transform.rotation = Quaternion.Euler(
            new Vector3(selectedObject.transform.rotation.eulerAngles.x,
            selectedObject.transform.rotation.eulerAngles.y + 90f,
            selectedObject.transform.rotation.eulerAngles.z)
            );
    }

    private void ResetSelectedObject()
    {
        // The original material is restored because UpdateSelectedObjectMaterial may have swapped
        // it out.
        if (selectedMaterial != null)
        {
            selectedRenderer.material = selectedMaterial;
        }
        if (selectedObjectBehaviour != null)
        {
            selectedObjectBehaviour.isTriggerEnter.RemoveAllObserver(this);
        }

        // The added Rigidbody and relay are removed, so the object keeps only its own components.
        sm.GameObjectDestroy(selectedObjectRigidbody);
        sm.GameObjectDestroy(selectedObjectBehaviour);

        selectedRenderer = null;
        selectedMaterial = null;
        selectedObject = null;
        isColliderTrigger = false;
    }

    /// <summary>
    /// Casts four probes from the bounds centre, moved half the size plus AreaOffset to -x, +x, -z
    /// and +z. The probes point down in the object's own space and reach up to 100 units. For
    /// example, a width of 1 and a centre at x = 2 put the x probes at 1.45 and 2.55. All four must
    /// hit a DropAreaTag or DestinationTag collider.
    /// </summary>
    private bool IsDroppedOnDropAreaObject() 
    {        
        var bounds = selectedRenderer.bounds;
        Vector3 position = bounds.center;
        Vector3 selectedDirDown = selectedObject.transform.TransformDirection(-Vector3.up);

        float boundsSize_X = selectedRenderer.bounds.size.x;
        float boundsSize_Z = selectedRenderer.bounds.size.z;

        var topPosL = position;
        topPosL.x -= (boundsSize_X * 0.5f) + sm.AreaOffset;
        var topPosR = position;
        topPosR.x += (boundsSize_X * 0.5f) + sm.AreaOffset;
        var bottomPosL = position;
        bottomPosL.z -= (boundsSize_Z * 0.5f) + sm.AreaOffset;
        var bottomPosR = position;
        bottomPosR.z += (boundsSize_Z * 0.5f) + sm.AreaOffset;

        // The mask contains only the DropLayer bit, so colliders on other layers cannot block the
        // probes.
        int mask = 1 << LayerMask.NameToLayer(sm.DropLayer);
        bool isHitTopL = Physics.Raycast(topPosL, selectedDirDown, out RaycastHit topLHit, 100f, mask);
        bool isHitTopR = Physics.Raycast(topPosR, selectedDirDown, out RaycastHit topRHit, 100f, mask);
        bool isHitBotL = Physics.Raycast(bottomPosL, selectedDirDown, out RaycastHit bottomLHit, 100f, mask);
        bool isHitBotR = Physics.Raycast(bottomPosR, selectedDirDown, out RaycastHit bottomRHit, 100f, mask);
        // If any probe misses, the method returns false early and draws no debug rays.
        if (isHitTopL == false || isHitTopR == false || isHitBotL == false || isHitBotR == false) return false;

        bool check1 = topLHit.collider.CompareTag(sm.DropAreaTag) || topLHit.collider.CompareTag(sm.DestinationTag);
        bool check2 = bottomLHit.collider.CompareTag(sm.DropAreaTag) || bottomLHit.collider.CompareTag(sm.DestinationTag);
        bool check3 = topRHit.collider.CompareTag(sm.DropAreaTag) || topRHit.collider.CompareTag(sm.DestinationTag);
        bool check4 = bottomRHit.collider.CompareTag(sm.DropAreaTag) || bottomRHit.collider.CompareTag(sm.DestinationTag);

        bool check = check1 && check2 && check3 && check4;
        
        var debugColor = check ? Color.green : Color.red;
        Debug.DrawRay(topPosL, selectedDirDown * topLHit.distance, debugColor);
        Debug.DrawRay(topPosR, selectedDirDown * topRHit.distance, debugColor);
        Debug.DrawRay(bottomPosL, selectedDirDown * bottomLHit.distance, debugColor);
        Debug.DrawRay(bottomPosR, selectedDirDown * bottomRHit.distance, debugColor);
        
        return check;
    }

    private void UpdateSelectedObjectTransform(bool isMove)
    {
        float yOffset = isMove ? sm.movingOffset : 0f;
        
        // Keeping the object's current screen depth makes ScreenToWorldPoint return a point at the
        // same distance from the camera. Only its x and z are kept.
        var selectedObjectPosZ = Camera.main.WorldToScreenPoint(selectedObject.transform.position).z;
        var mousePosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y, selectedObjectPosZ);

        var worldPosition = Camera.main.ScreenToWorldPoint(mousePosition);
        selectedObject.transform.position = new Vector3(worldPosition.x, yOffset, worldPosition.z);
    }

    private void UpdateSelectedObjectMaterial(bool isDrop)
    {
        selectedRenderer.material = isDrop ? selectedMaterial : sm.IsNotDropMaterial;
    }

    private void GridXYFrom(Vector3 worldPosition, GridInformation gridInformation, out int x, out int y)
    {
        // This is the cell index by floor. For example, with cellSize 2 and offset zero, x = 3.9
        // gives 1 and x = -0.1 gives -1.
        x = Mathf.FloorToInt((worldPosition - gridInformation.offSet).x / gridInformation.cellSize);
        y = Mathf.FloorToInt((worldPosition - gridInformation.offSet).z / gridInformation.cellSize);
    }

    private void WorldPositionFrom(int x, int y, GridInformation gridInformation, out Vector3 worldPosition)
    {
        // This is the inverse of GridXYFrom and returns the cell's minimum corner, not its centre.
        // For example, (1, 2) with cellSize 2 gives (2, 0, 4).
        worldPosition = new Vector3(x, 0, y) * gridInformation.cellSize + gridInformation.offSet;
    }

}

public class UnSelectedState : MPBaseState
{
    private readonly SelectedObjectDragDropBehaviour sm;

    public UnSelectedState(MPStateMachine stateMachine) : base("UnSelected", stateMachine) 
    {
        sm = (SelectedObjectDragDropBehaviour)stateMachine;
    }

    public override void Enter()
    {
        base.Enter();
    }

    public override void Exit()
    {
        base.Exit();
        // waitingObject is cleared so the same object is not picked up again when this state
        // returns.
        sm.RemoveSelectedObject();
    }

    public override void UpdateLogic()
    {
        base.UpdateLogic();
        // Nothing happens until a click stores an object while the Select gizmo is active.
        if(sm.WaitingObject != null && sm.CurrentGizmoType == GizmoType.Select)
        {
            var selectedObjectPosZ = Camera.main.WorldToScreenPoint(sm.WaitingObject.transform.position).z;
            var mousePosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y, selectedObjectPosZ);

            var worldPosition = Camera.main.ScreenToWorldPoint(mousePosition);
            // The object is lifted to the hover height right away, before SelectedState takes
            // over.
            sm.WaitingObject.transform.position = new Vector3(worldPosition.x, sm.movingOffset, worldPosition.z);

            // ChangeSelectedObject must run before the state change, because SelectedState's
            // update and exit use the renderer it sets.
            sm.selectedState.ChangeSelectedObject(sm.WaitingObject);
            sm.ChangeState(sm.selectedState);
        }

    }
}
