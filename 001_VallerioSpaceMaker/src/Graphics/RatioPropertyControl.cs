/*
 * Moves a thumb along one axis of this control's RectTransform while it is dragged, clamped to
 * range scaled by half the rect's extent on that axis. OnBeginDrag caches the parent Canvas,
 * OnDrag converts the pointer into local coordinates, clamps it, moves the thumb and raises
 * updateAnchorPosition, and OnEndDrag clears the canvas and raises OnRatioUpdate with true.
 * UpdateThumbAnchorPosition also lets other code place the thumb directly.
 */
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Vallerio.SpaceMaker.Graphics
{
    public class RatioPropertyControl : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        [SerializeField]
        private GameObject thumb;

        [SerializeField]
        private Axis applyAxis = Axis.X;

        /// <summary>
        /// Multiplied by half the rect width or height; the default -1 to 1 spans the whole rect,
        /// e.g. width 200 clamps x to -100..100.
        /// </summary>
        [SerializeField]
        private Vector2 range = new Vector2(-1f, 1f);

        [SerializeField]
        public UnityEvent<bool> OnRatioUpdate = new UnityEvent<bool>();

        [SerializeField]
        private UnityEvent<GameObject, Axis> updateAnchorPosition;

        private Canvas canvas;

        public Axis ApplyAxis => applyAxis;

        private RectTransform RectTransform => GetComponent<RectTransform>();

        private RectTransform ThumbRectTransform => thumb.GetComponent<RectTransform>();

        /// <summary>
        /// Takes the position by value so callers can pass a newly built Vector2 to the ref
        /// overload.
        /// </summary>
        public void UpdateThumbAnchorPosition(Vector2 pos)
        {
            UpdateThumbAnchorPosition(ref pos);
        }

        /// <summary>
        /// Only the chosen axis changes and the thumb keeps its other coordinate; any axis other
        /// than X or Y leaves the thumb unmoved.
        /// </summary>
        public void UpdateThumbAnchorPosition(ref Vector2 pos)
        {
            var thumbPos = ThumbRectTransform.anchoredPosition;
            switch (applyAxis)
            {
                case Axis.X:
                    {
                        thumbPos.x = pos.x;
                        ThumbRectTransform.anchoredPosition = thumbPos;
                    }
                    break;
                case Axis.Y:
                    {
                        thumbPos.y = pos.y;
                        ThumbRectTransform.anchoredPosition = thumbPos;
                    }
                    break;
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            canvas = GetComponentInParent<Canvas>();
        }

        public void OnDrag(PointerEventData eventData)
        {
            // Without a Canvas from OnBeginDrag, or after OnEndDrag cleared it, drag events are
            // ignored.
            if (canvas == null)
            {
                return;
            }

            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                RectTransform, eventData.position, canvas.worldCamera, out var pos);

            if (applyAxis == Axis.X)
            {
                var r = range * (RectTransform.rect.width * 0.5f);
                // The pair passes through Vector2Ex.AscendingSwap before its x and y serve as
                // Clamp's lower and upper bounds.
                r = Vector2Ex.AscendingSwap(r);
                pos.x = Mathf.Clamp(pos.x, r.x, r.y);
            }
            else if (applyAxis == Axis.Y)
            {
                var r = range * (RectTransform.rect.height * 0.5f);
                r = Vector2Ex.AscendingSwap(r);
                pos.y = Mathf.Clamp(pos.y, r.x, r.y);
            }

            UpdateThumbAnchorPosition(ref pos);
            updateAnchorPosition?.Invoke(thumb, applyAxis);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            canvas = null;
            OnRatioUpdate?.Invoke(true);
        }
    }
}
