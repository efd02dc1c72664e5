/*
 * Turns EventSystem pointer callbacks on a gizmo piece into C# events that other code subscribes
 * to. Enter, exit, down and up pass this bridge's GameObject, while begin drag, drag and end drag
 * pass the raw PointerEventData. The null-conditional invoke skips events with no subscribers.
 */
using Vallerio.SpaceMaker;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ContentStudio
{
public class GizmoPointerEventBridge : PointerEventBridgeComponent
{
    public delegate void PointerEvent(GameObject go);
    public delegate void DragEvent(PointerEventData eventData);


    /// <summary>
    /// Serialized so that each gizmo piece has its axis set per object in the Inspector.
    /// </summary>
    [SerializeField]
    private AxisPart part;
    public AxisPart Part => part;


    public event PointerEvent PointerEnter;
    public event PointerEvent PointerExit;
    public event PointerEvent PointerDown;
    public event PointerEvent PointerUp;
    public event PointerEvent PointerClick;
    public event DragEvent BeginDrag;
    public event DragEvent Drag;
    public event DragEvent EndDrag;

    public override void OnPointerEnter(PointerEventData eventData)
    {
        // Passes the GameObject rather than eventData, so a shared handler can tell which gizmo
        // piece raised the event.
        PointerEnter?.Invoke(this.gameObject);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        PointerExit?.Invoke(this.gameObject);
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        PointerDown?.Invoke(this.gameObject);
    }
    public override void OnPointerUp(PointerEventData eventData)
    {
        PointerUp?.Invoke(this.gameObject);
    }
    public override void OnPointerClick(PointerEventData eventData)
    {
    }
    public override void OnBeginDrag(PointerEventData eventData)
    {
        BeginDrag?.Invoke(eventData);
    }
    public override void OnDrag(PointerEventData eventData)
    {
        Drag?.Invoke(eventData);
    }
    public override void OnEndDrag(PointerEventData eventData)
    {
        EndDrag?.Invoke(eventData);
    }
}
}
