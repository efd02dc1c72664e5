/*
 * Lays out an elbow-shaped arrow on a UI canvas from two anchor points read through a
 * TailorMeasure. The arrow is built from separate child objects: a segment on the end anchor's
 * side, a segment on the start anchor's side, a connecting handle segment and an arrowhead on the
 * start anchor. UpdateRect reads the anchors and derives the line thickness, head width, this
 * object's size and a horizontal or vertical direction. Adjust then places the pieces
 * (AdjustPosition) and sizes and rotates them (AdjustSize). Dragging the handle stores its place
 * as handlePivot, a fraction of the span, so later re-layouts keep it, and full updates and colour
 * changes flip Changed to notify subscribers.
 */
using UnityEngine;
using UnityEngine.UI;
using Vallerio.SpaceMaker.Authoring;
using System.Collections.Generic;
using UniRx;
using RectTransform = UnityEngine.RectTransform;

namespace Vallerio.SpaceMaker.Graphics
{
    public class CurvedLineArrowLayout : MonoBehaviour
    {
        /// <summary>
        /// Toggled rather than set to true, because a UniRx ReactiveProperty publishes only when
        /// its value actually changes; subscribers should react to every flip, not to the bool's
        /// value.
        /// </summary>
        public ReactiveProperty<bool> Changed { get; set; } = new ReactiveProperty<bool>();

        /// <summary>
        /// Found lazily by ConfigTailorPosition; until then UpdateTailor and OnValidate return
        /// without doing anything.
        /// </summary>
        private TailorMeasure tailorMeasure;

        /// <summary>
        /// Recomputed in every UpdateRect from the anchor positions, so a value set in the
        /// inspector is overwritten on the next layout.
        /// </summary>
        [SerializeField, DisplayWithoutEdit]
        private Direction direction = Direction.right;

        /// <summary>
        /// Line thickness is thickness * sclar, and head width is the larger of that times sclar
        /// and minArrowWidth; for 1, 2.5 and 15 that gives 2.5 and max(6.25, 15) = 15.
        /// </summary>
        [SerializeField, Range(.1f, 50f)]
        private float thickness = 1f;
        [SerializeField, Range(.1f, 100f)]
        private float sclar = 2.5f;
        [SerializeField]
        private float minArrowWidth = 15f;

        /// <summary>
        /// Handle offset from the span's centre, per axis, in units of the span size: (0, 0) puts
        /// the handle at the centre and 0.5 puts it at an edge of the span.
        /// </summary>
        [SerializeField]
        private Vector2 handlePivot = Vector2.zero;
        /// <summary>
        /// Copied from the live anchors in each UpdateRect and handed back to the TailorMeasure by
        /// ConfigTailorPosition, so the serialized values restore the anchors.
        /// </summary>
        [SerializeField]
        private Vector3 startTailorPosition = Vector3.zero;
        [SerializeField]
        private Vector3 endTailorPosition = Vector3.zero;

        // [회전 UI] Thumb/Mesh 오브젝트
        [SerializeField]
        private GameObject handleCurvedObject = null;
        [SerializeField]
        private GameObject endUIMeshObject = null;
        [SerializeField]
        private GameObject startUIMeshObject = null;
        [SerializeField]
        private GameObject handleUIMeshObject = null;
        [SerializeField]
        private GameObject headUIPositionObject = null;
        [SerializeField]
        private GameObject headUIMeshObject = null;

        // [구성 오브젝트 정보] object, position, scale, rotation
        [SerializeField]
        private List<MaskableGraphic> graphics = new List<MaskableGraphic>();
        /// <summary>
        /// Derived in UpdateRect from thickness, sclar and minArrowWidth; these initial values only
        /// matter before the first update.
        /// </summary>
        private float headWidth = 15f;
        private float lineThickness = 2.5f;
        /// <summary>
        /// World-space results of AdjustPosition that AdjustSize reads, so AdjustSize must run
        /// after AdjustPosition for the same TailorInfo.
        /// </summary>
        private Vector2 endLinePosition = Vector2.zero;
        private Vector2 endLineSize = Vector2.zero;
        private Vector2 startLinePosition = Vector2.zero;
        private Vector2 startLineSize = Vector2.zero;
        private Vector2 handleLinePosition = Vector2.zero;
        private Vector2 handleLineEndPosition = Vector2.zero;
        private Vector2 handleLineSize = Vector2.zero;
        private Vector2 headPosition = Vector2.zero;
        private Vector2 headSize = Vector2.zero;
        private Quaternion headRotate = Quaternion.identity;
        /// <summary>
        /// AdjustSize and UpdateRect multiply world-space distances by this before writing them to
        /// sizeDelta.
        /// </summary>
        private Vector3 InverseScale => Vector3Ex.Divide(transform.lossyScale);

        // [Thumb 위치 CHECKER]
        // pivot에 따른 Thumb UI 내부 여부
        private bool islocatedInside = false;

        #region "Getter/Setter"
        public float Sclar
        {
            get { return sclar; }
            set
            {
                sclar = value;
            }
        }
        public float MinArrowWidth
        {
            get { return minArrowWidth; }
            set
            {
                minArrowWidth = value;
            }
        }
        public Vector2 HandlePivot
        {
            get { return handlePivot; }
            set
            {
                handlePivot = value;
            }
        }

        public Vector3 StartTailorPosition
        {
            get { return startTailorPosition; }
            set
            {
                startTailorPosition = value;
            }
        }
        public Vector3 EndTailorPosition
        {
            get { return endTailorPosition; }
            set
            {
                endTailorPosition = value;
            }
        }

        public GameObject HandleCurvedObject
        {
            get { return handleCurvedObject; }
            set
            {
                handleCurvedObject = value;
            }
        }
        public GameObject EndUIMeshObject
        {
            get { return endUIMeshObject; }
            set
            {
                endUIMeshObject = value;
            }
        }
        public GameObject StartUIMeshObject
        {
            get { return startUIMeshObject; }
            set
            {
                startUIMeshObject = value;
            }
        }
        public GameObject HandleUIMeshObject
        {
            get { return handleUIMeshObject; }
            set
            {
                handleUIMeshObject = value;
            }
        }
        public GameObject HeadUIPositionObject
        {
            get { return headUIPositionObject; }
            set
            {
                headUIPositionObject = value;
            }
        }
        public GameObject HeadUIMeshObject
        {
            get { return headUIMeshObject; }
            set
            {
                headUIMeshObject = value;
            }
        }

        /// <summary>
        /// Unlike the other setters, this one re-lays out immediately; changes to Sclar or
        /// MinArrowWidth only take effect at the next UpdateRect.
        /// </summary>
        public float Thickness
        {
            get { return thickness; }
            set
            {
                thickness = value;
                UpdateTailor();
            }
        }
        /// <summary>
        /// Runtime inspector edits of this field call OnColorChanged; code should go through the
        /// Color property instead.
        /// </summary>
        [SerializeField, OnChangedCall(nameof(OnColorChanged), OnChangedCallAttribute.RuntimeCriteriaEnum.Runtime)]
        private Color color;
        public Color Color
        {
            get { return color; }
            set
            {
                // Children are tinted and Changed flipped only when SetColor returns true, so
                // assigning a colour it does not report as changed sends no notification.
                if (SetPropertyUtil.SetColor(ref color, value))
                {
                    UpdateInstanceMaterialColor(color);
                    // Notify
                    Changed.Value = !Changed.Value;
                }
            }
        }
        #endregion

        /// <summary>
        /// UpdateTailor returns early unless tailorMeasure has already been found;
        /// ConfigTailorPosition then locates the measure and pushes the saved anchor positions to
        /// it.
        /// </summary>
        private void Start()
        {
            UpdateTailor();
            ConfigTailorPosition();
        }

        /// <summary>
        /// Re-lays out after inspector edits, but only in play mode, on an active component that
        /// has a measure; unlike UpdateTailor it does not flip Changed.
        /// </summary>
        private void OnValidate()
        {
            if (!Application.isPlaying) return;
            if (!isActiveAndEnabled) return;
            if (tailorMeasure == null) return;

            var tailorInfo = tailorMeasure.Get();
            if (tailorInfo == null) return;

            UpdateRect(tailorInfo);
            Adjust(tailorInfo);
        }

        private void OnColorChanged()
        {
            UpdateInstanceMaterialColor(color);
            // Notify
            Changed.Value = !Changed.Value;
        }

        /// <summary>
        /// Full re-layout: UpdateRect, then Adjust. Passing true first resets handlePivot to zero,
        /// which moves the handle back to the centre of the span.
        /// </summary>
        public void UpdateTailor(bool isPostUpdateAnchorEvent = false)
        {
            if (tailorMeasure == null) return;

            var tailorInfo = tailorMeasure.Get();
            if (tailorInfo == null) return;

            if (isPostUpdateAnchorEvent) handlePivot = Vector2.zero;

            UpdateRect(tailorInfo);
            Adjust(tailorInfo);
            // Notify
            Changed.Value = !Changed.Value;
        }

        /// <summary>
        /// Moves the handle during a drag and turns its position into handlePivot. The drag is
        /// limited to one axis: horizontal directions keep the handle's current y, and vertical
        /// ones keep its x.
        /// </summary>
        public void UpdateCurvedHandle(Vector2 pos)
        {
            if (direction == Direction.left || direction == Direction.right)
                pos.y = handleCurvedObject.transform.position.y;
            else
                pos.x = handleCurvedObject.transform.position.x;

            handleCurvedObject.transform.position = pos;

            var tailorInfo = tailorMeasure.Get();
            if (tailorInfo == null) return;

            // Stores the handle as an offset from the centre in units of the span size, so it
            // keeps its relative place when the anchors move. A zero-size axis keeps a zero pivot.
            Vector2 offset = pos - tailorInfo.center;
            // For centre (100, 0), size (200, 50) and a drag to x = 150, pivot.x is 50 / 200 =
            // 0.25; AdjustPosition turns that back into 100 + 200 * 0.25 = 150.
            Vector2 newPivot = new Vector2(
                tailorInfo.absoluteSize.x != 0f ? offset.x / tailorInfo.absoluteSize.x : 0f,
                tailorInfo.absoluteSize.y != 0f ? offset.y / tailorInfo.absoluteSize.y : 0f);
            handlePivot = newPivot;
            UpdateRect(tailorInfo);
            Adjust(tailorInfo);
        }

        /// <summary>
        /// Positions must be computed before sizes, because AdjustSize reads handleLineEndPosition,
        /// headPosition and islocatedInside, which AdjustPosition sets.
        /// </summary>
        private void Adjust(TailorInfo tailorInfo)
        {
            AdjustPosition(tailorInfo);
            AdjustSize(tailorInfo);
        }

        private void AdjustPosition(TailorInfo tailorInfo)
        {
            // [중심 위치] 중심 + (크기 * 중심과의 거리)
            handleLinePosition = tailorInfo.center + (tailorInfo.absoluteSize * handlePivot);
            // A quarter of the scaled head width, used to shift the start segment in the direction
            // of the handle relative to the start anchor; symbol and symbolY are -1 when the
            // handle lies left of or below the start anchor.
            float headOffset = headWidth * transform.lossyScale.x * 0.25f;
            float symbol = handleLinePosition.x < tailorInfo.start.x ? -1 : 1;
            float symbolY = handleLinePosition.y < tailorInfo.start.y ? -1 : 1;
            // Left and right share one layout, and up and bottom another. Horizontal arrows keep
            // the end and start segments on the anchors' y, vertical arrows keep them on the
            // anchors' x, and the head always sits on the start anchor.
            switch (direction)
            {
                case Direction.left:
                    endLinePosition.Set(tailorInfo.end.ToCenter(handleLinePosition).x, tailorInfo.end.y);
                    startLinePosition.Set(tailorInfo.start.ToCenter(handleLinePosition).x + (headOffset * symbol), tailorInfo.start.y);
                    headPosition = tailorInfo.start;
                    // The point where the handle segment meets the start segment's line: the
                    // handle's x at the start segment's y.
                    handleLineEndPosition.Set(handleLinePosition.x, startLinePosition.y);
                    break;

                case Direction.right:
                    endLinePosition.Set(tailorInfo.end.ToCenter(handleLinePosition).x, tailorInfo.end.y);
                    startLinePosition.Set(tailorInfo.start.ToCenter(handleLinePosition).x + (headOffset * symbol), tailorInfo.start.y);
                    headPosition = tailorInfo.start;
                    handleLineEndPosition.Set(handleLinePosition.x, startLinePosition.y);
                    break;

                case Direction.up:
                    endLinePosition.Set(tailorInfo.end.x, tailorInfo.end.ToCenter(handleLinePosition).y);
                    startLinePosition.Set(tailorInfo.start.x, tailorInfo.start.ToCenter(handleLinePosition).y + (headOffset * symbolY));
                    headPosition = tailorInfo.start;
                    handleLineEndPosition.Set(startLinePosition.x, handleLinePosition.y);
                    break;

                case Direction.bottom:
                    endLinePosition.Set(tailorInfo.end.x, tailorInfo.end.ToCenter(handleLinePosition).y);
                    startLinePosition.Set(tailorInfo.start.x, tailorInfo.start.ToCenter(handleLinePosition).y + (headOffset * symbolY));
                    headPosition = tailorInfo.start;
                    handleLineEndPosition.Set(startLinePosition.x, handleLinePosition.y);
                    break;
            }

            handleUIMeshObject.transform.position = handleLinePosition;
            handleCurvedObject.transform.position = handleLinePosition;
            endUIMeshObject.transform.position = endLinePosition;
            startUIMeshObject.transform.position = startLinePosition;
            headUIPositionObject.transform.position = headPosition;
            // True when that meeting point lies within one scaled head width of the head; the
            // start segment would then sit under the head, so AdjustSize gives it zero size.
            islocatedInside = Vector2.Distance(handleLineEndPosition, headPosition) < headWidth * transform.lossyScale.x;
        }

        /// <summary>
        /// Any direction other than left and right is sized as vertical.
        /// </summary>
        private void AdjustSize(TailorInfo tailorInfo)
        {
            switch (direction)
            {
                case Direction.left:
                case Direction.right:
                    AdjustSizeForHorizental(tailorInfo);
                    break;
                default:
                    AdjustSizeForVertical(tailorInfo);
                    break;
            }
        }

        /// <summary>
        /// For vertical arrows the handle segment runs horizontally between the start and end
        /// segments and is widened by one lineThickness, while the end and start segments run
        /// vertically.
        /// </summary>
        private void AdjustSizeForVertical(TailorInfo tailorInfo)
        {
            Vector3 inverseScale = InverseScale;
            handleLineSize.Set(Mathf.Abs(startLinePosition.x - endLinePosition.x) * inverseScale.x + lineThickness, lineThickness);
            // Segment lengths are twice the vertical distance from the handle to the segment's
            // position, converted to local units.
            endLineSize.Set(lineThickness, Mathf.Abs(handleLinePosition.y - endLinePosition.y) * inverseScale.y * 2);
            headSize.Set(headWidth, headWidth);

            Vector2 adjustFrom = handleLineEndPosition;
            if (islocatedInside)
            {
                startLineSize.Set(0f, 0f);
            }
            else
            {
                startLineSize.Set(lineThickness, Mathf.Abs(handleLinePosition.y - startLinePosition.y) * inverseScale.y * 2);
            }

            // When the handle segment crosses the head's circle, adjust1 replaces the meeting
            // point. The handle mesh is moved by half the gap and shortened by the whole gap, so
            // it ends at the circle instead of under the head.
            if(Vector2Ex.FindLineCircleIntersection(headPosition, headWidth * transform.lossyScale.x, handleLinePosition, handleLineEndPosition, out Vector2 adjust1, out Vector2 adjust2))
            {
                adjustFrom = adjust1;
                float gap = adjust1.x - handleLineEndPosition.x;
                handleUIMeshObject.transform.position = handleLinePosition + new Vector2(gap * 0.5f, 0);
                handleLineSize.Set(handleLineSize.x - Mathf.Abs(gap * InverseScale.x), handleLineSize.y);
            }
            // The head is turned toward the point where the handle segment ends: the crossing if
            // one was found, otherwise handleLineEndPosition.
            headRotate = Quaternion.Euler(0, 0, headPosition.AngleTo(adjustFrom));
            AdjustSize();
        }

        /// <summary>
        /// Mirror of the vertical case: the handle segment runs vertically, and the end and start
        /// segments run horizontally.
        /// </summary>
        private void AdjustSizeForHorizental(TailorInfo tailorInfo)
        {
            Vector3 inverseScale = InverseScale;
            handleLineSize.Set(lineThickness, Mathf.Abs(startLinePosition.y - endLinePosition.y) * inverseScale.y + lineThickness);
            endLineSize.Set(Mathf.Abs(handleLinePosition.x - endLinePosition.x) * inverseScale.x * 2, lineThickness);
            headSize.Set(headWidth, headWidth);

            Vector2 adjustFrom = handleLineEndPosition;
            if (islocatedInside)
            {
                startLineSize.Set(0f, 0f);
            }
            else
            {
                startLineSize.Set(Mathf.Abs(handleLinePosition.x - startLinePosition.x) * inverseScale.x * 2, lineThickness);
            }

            // Same trimming as in the vertical case, but the gap is measured along y.
            if(Vector2Ex.FindLineCircleIntersection(headPosition, headWidth * transform.lossyScale.x, handleLinePosition, handleLineEndPosition, out Vector2 adjust1, out Vector2 adjust2))
            {
                adjustFrom = adjust1;
                float gap = adjust1.y - handleLineEndPosition.y;
                handleUIMeshObject.transform.position = handleLinePosition + new Vector2(0, gap * 0.5f);
                handleLineSize.Set(handleLineSize.x, handleLineSize.y - Mathf.Abs(gap * InverseScale.x));
            }
            headRotate = Quaternion.Euler(0, 0, headPosition.AngleTo(adjustFrom));
            AdjustSize();
        }

        /// <summary>
        /// Writes the computed sizes to the meshes. The head mesh is offset half its width along
        /// its local -y, and the rotation goes on the position object, so the head turns about
        /// headPosition.
        /// </summary>
        private void AdjustSize()
        {
            handleUIMeshObject.GetComponent<RectTransform>().sizeDelta = handleLineSize;
            endUIMeshObject.GetComponent<RectTransform>().sizeDelta = endLineSize;
            startUIMeshObject.GetComponent<RectTransform>().sizeDelta = startLineSize;
            headUIMeshObject.GetComponent<RectTransform>().sizeDelta = headSize;
            headUIMeshObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, headWidth * -0.5f);
            headUIPositionObject.transform.rotation = headRotate;
        }

        /// <summary>
        /// Moves the anchor objects: the root to the centre, the bottom to the start and the top to
        /// the end.
        /// </summary>
        private void UpdateCanvasLayout(TailorInfo tailorInfo)
        {
            tailorInfo.rootRectTransform.position = tailorInfo.center;
            tailorInfo.bottomRectTransform.position = tailorInfo.start;
            tailorInfo.topRectTransform.position = tailorInfo.end;
        }

        /// <summary>
        /// Derives everything that depends only on the anchors and must run before Adjust; it also
        /// re-applies the colour on every layout.
        /// </summary>
        private void UpdateRect(TailorInfo tailorInfo)
        {
            UpdateInstanceMaterialColor(color);
            UpdateCanvasLayout(tailorInfo);
            startTailorPosition = tailorInfo.bottomRectTransform.position;
            endTailorPosition = tailorInfo.topRectTransform.position;
            lineThickness = thickness * sclar;
            headWidth = Mathf.Max(lineThickness * sclar, minArrowWidth);

            RectTransform selfRectTransform = GetComponent<RectTransform>();
            Vector2 absoluteSize = tailorInfo.absoluteSize * InverseScale;
            // Height never drops below one line thickness, so a span with zero height still gets a
            // rect as tall as the line.
            absoluteSize.y = Mathf.Max(absoluteSize.y, lineThickness);
            selfRectTransform.sizeDelta = absoluteSize;
            selfRectTransform.position = Vector3.zero;
            // The longer local side decides the axis, and a tie counts as horizontal. Example:
            // size (40, 120) with end.y < start.y gives up, and size (200, 50) with end.x >
            // start.x gives left.
            if (absoluteSize.x < absoluteSize.y)
            {
                direction = tailorInfo.end.y < tailorInfo.start.y ? Direction.up : Direction.bottom;
            }
            else
            {
                direction = tailorInfo.end.x < tailorInfo.start.x ? Direction.right : Direction.left;
            }
        }

        /// <summary>
        /// Refills the graphics list with every MaskableGraphic on this object and its children;
        /// until this runs, colour changes reach only the serialized list.
        /// </summary>
        internal void ConfigGraphics()
        {
            graphics.Clear();
            gameObject.GetComponentsInChildren(graphics);
        }

        private void UpdateInstanceMaterialColor(Color color)
        {
            foreach (var g in graphics)
            {
                g.color = color;
            }
        }

        /// <summary>
        /// On first call, finds the TailorMeasure under the parent Canvas, including inactive
        /// objects. It then pushes the stored start and end positions to it.
        /// </summary>
        public void ConfigTailorPosition()
        {
            if (tailorMeasure == null)
            {
                tailorMeasure = GetComponentInParent<Canvas>(true).GetComponentInChildren<TailorMeasure>(true);
            }

            if (tailorMeasure != null)
            {
                tailorMeasure.ConfigTailorPosition(StartTailorPosition, EndTailorPosition);
            }
        }
    }
}
