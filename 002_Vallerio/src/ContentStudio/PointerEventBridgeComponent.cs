using UnityEngine;
using UnityEngine.EventSystems;

namespace ContentStudio
{
/// <summary>
/// A MonoBehaviour with no-op pointer hooks that the EventSystem calls for its object (double click
/// only when code calls it).
/// </summary>
public class PointerEventBridgeComponent : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public virtual void OnPointerEnter(PointerEventData eventData)
    {

    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {

    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {

    }
    public virtual void OnPointerUp(PointerEventData eventData)
    {

    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {

    }

    public virtual void OnPointerDoubleClick(PointerEventData eventData)
    {

    }
    public virtual void OnBeginDrag(PointerEventData eventData)
    {

    }
    public virtual void OnDrag(PointerEventData eventData)
    {

    }
    public virtual void OnEndDrag(PointerEventData eventData)
    {

    }
}
}
