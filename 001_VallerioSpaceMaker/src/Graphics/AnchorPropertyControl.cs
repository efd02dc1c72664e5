/*
 * Lets the user drag a thumb object inside this component's RectTransform, and remembers the
 * thumb's last world position so the thumb can be put back in place after a resize. On begin-drag
 * the canvas is resolved. Each drag position is then converted to the rect's local space and
 * written to the thumb's anchoredPosition, after which updateAnchorPosition is raised with the
 * thumb. End-drag clears the canvas and raises OnAnchorUpdate(true). OnPostResize must be called
 * after the rect changes size: it turns the stored world position back into a screen point and
 * runs the same placement.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Vallerio.SpaceMaker.Graphics
{
    public class AnchorPropertyControl : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        [SerializeField]
        Vector3 lastWorldPosition = Vector3.zero;

        [SerializeField]
        GameObject thumb;

        [SerializeField]
        public UnityEvent<bool> OnAnchorUpdate = new UnityEvent<bool>();

        [SerializeField]
        UnityEvent<GameObject> updateAnchorPosition;

        RectTransform RectTransform
        {
            get { return GetComponent<RectTransform>(); }
        }

        Canvas canvas;

        RectTransform ThumbRectTransform
        {
            get { return thumb.GetComponent<RectTransform>(); }
        }

        void Start()
        {
            lastWorldPosition = thumb.transform.position;
        }

        public void UpdateThumbAnchorPosition(Vector2 pos)
        {
            UpdateThumbAnchorPosition(ref pos);
        }

        public void UpdateThumbAnchorPosition(ref Vector2 pos)
        {
            ThumbRectTransform.anchoredPosition = pos;
        }

        public void OnPostPositionUpdate()
        {
            lastWorldPosition = thumb.transform.position;
        }

        public void OnPostResize()
        {
            canvas = GetComponentInParent<Canvas>();
            UpdateAnchor(RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, lastWorldPosition));
        }

        void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
        {
            canvas = GetComponentInParent<Canvas>();
        }

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            // A null canvas means no drag began here or it has already ended; UpdateAnchor needs
            // the canvas for its worldCamera.
            if (canvas == null)
            {
                return;
            }

            UpdateAnchor(eventData.position);
            lastWorldPosition = thumb.transform.position;
        }

        void IEndDragHandler.OnEndDrag(PointerEventData eventData)
        {
            canvas = null;

            OnAnchorUpdate?.Invoke(true);
        }

        void UpdateAnchor(Vector2 screenPoint)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(RectTransform, screenPoint, canvas.worldCamera, out var position);
            UpdateThumbAnchorPosition(ref position);

            updateAnchorPosition?.Invoke(thumb);
        }
    }
}
