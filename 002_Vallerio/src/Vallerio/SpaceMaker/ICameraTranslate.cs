/*
 * Receives the begin, drag and end phases of a right-button drag as PointerEventData.
 */
using UnityEngine.EventSystems;

namespace Vallerio.SpaceMaker
{
    public interface ICameraTranslate
    {
        void OnBeginRightDrag(PointerEventData eventData);
        void OnRightDrag(PointerEventData eventData);
        void OnEndRightDrag(PointerEventData eventData);
    }
}
