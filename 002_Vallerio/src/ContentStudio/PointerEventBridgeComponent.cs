using UnityEngine;
using UnityEngine.EventSystems;

namespace ContentStudio
{
/// <summary>
/// A plain MonoBehaviour with no-op pointer hooks. It implements none of the EventSystem handler
/// interfaces, so Unity does not call these by itself; they run only when code calls them.
/// </summary>
public class PointerEventBridgeComponent : MonoBehaviour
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
