/*
 * Turns pointer events on a UI element into callbacks and moves a copy of a picked object
 * horizontally while dragging. A caller picks an object with SelectedGameObject, which places a
 * copy on the canvas. OnDrag then slides that copy along x at the original height and reports its
 * position, and OnEndDrag reports the drop point. Reinitialize clears the selection, and pointer
 * moves are reported only while the pointer is inside and nothing is selected.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class DraggableComponent : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler, IPointerMoveHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private Canvas canvas;
    
    public Action<PointerEventData> OnClickDraggable;
    public Action<PointerEventData> OnPointerMoveable;
    public Action<Vector3>          OnBegineDraggable;
    public Action<Vector2>          OnEndDraggable;
    public Action<Vector3>          OnDragScroll;
    public Action<float>            OnMouseWheel;
    
    private GameObject selectedGO;
    private RectTransform selectedGORectTR;
    /// <summary>
    /// Set by pointer enter and exit; gates OnPointerMoveable.
    /// </summary>
    private bool isEnter;
    /// <summary>
    /// World-space y of the picked object, kept so the dragged copy stays on one row.
    /// </summary>
    private float objectStandardY;

    public GameObject GetSelectedGameObject => selectedGO;
    
    private void Update()
    {
        // Polled every frame through the legacy Input axis; zero means no wheel movement this
        // frame, so nothing is sent.
        var mouseWheel = Input.GetAxis("Mouse ScrollWheel");
        if (mouseWheel == 0)
        {
            return;
        }
        OnMouseWheel?.Invoke(mouseWheel);
    }

    /// <summary>
    /// Only drops the references so the drag callbacks stop; the copy itself is not destroyed here.
    /// </summary>
    public void Reinitialize()
    {
        selectedGO = null;
        selectedGORectTR = null;
    }
    
    public void SelectedGameObject(GameObject selectedObject)
    {
        // The copy is made under this transform and given the source's anchors, anchored position
        // and size. It is then moved under the canvas; SetParent keeps its world position, and
        // being last sibling draws it above the other canvas children.
        selectedGO = Instantiate(selectedObject.transform.gameObject, transform);
        selectedGORectTR = selectedGO.GetComponent<RectTransform>();
        
        RectTransform selectedObjectRectTR = selectedObject.GetComponent<RectTransform>();
        objectStandardY = selectedObjectRectTR.position.y;
        selectedGORectTR.anchorMax = selectedObjectRectTR.anchorMax;
        selectedGORectTR.anchorMin = selectedObjectRectTR.anchorMin;
        selectedGORectTR.anchoredPosition = selectedObjectRectTR.anchoredPosition;
        selectedGORectTR.sizeDelta = selectedObjectRectTR.sizeDelta;
        selectedGO.transform.SetParent(canvas.transform);
        selectedGO.transform.SetAsLastSibling();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Fires even with no selection, unlike OnDrag and OnEndDrag, which return early.
        OnBegineDraggable?.Invoke(eventData.position);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (selectedGO == null)
        {
            return;
        }

        // Only x follows the pointer, e.g. pointer (420, 90) with objectStandardY 300 places the
        // copy at (420, 300).
        var position = new Vector2(eventData.position.x, objectStandardY);
        selectedGORectTR.position = position;
        
        OnDragScroll?.Invoke(position);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (selectedGO == null)
        {
            return;
        }
        OnEndDraggable?.Invoke(eventData.position);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        OnClickDraggable?.Invoke(eventData);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        isEnter = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isEnter = false;
    }

    public void OnPointerMove(PointerEventData eventData)
    {
        // !selectedGO uses Unity's object check, which is true both for null and for a destroyed
        // copy.
        if (isEnter && !selectedGO)
        {
            OnPointerMoveable?.Invoke(eventData);
        }
    }
}
