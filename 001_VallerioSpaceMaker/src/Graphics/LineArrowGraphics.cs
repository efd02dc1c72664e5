/*
 * Draws a straight arrow as a UI mesh between two anchors read through a TailorMeasure: a
 * triangular head at the top centre of the rect and a rectangular shaft from the bottom centre up
 * to the head's base. UpdateTailor positions and rotates the anchor objects so that this rect
 * spans start to end, then marks the mesh dirty. OnPopulateMesh rebuilds the mesh, copies the live
 * anchor positions and schedules a width correction. Changed is flipped after every rebuild.
 */
using UnityEngine;
using System.Collections;
using Vallerio.SpaceMaker.Authoring;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UniRx;
using RectTransform = UnityEngine.RectTransform;

namespace Vallerio.SpaceMaker.Graphics
{
    public class LineArrowGraphics : FigureGraphics
    {
        /// <summary>
        /// Flipped on every mesh rebuild, so each rebuild publishes a new value.
        /// </summary>
        public ReactiveProperty<bool> Changed { get; } = new ReactiveProperty<bool>(false);

        private TailorMeasure tailorMeasure;

        [SerializeField, Range(.1f, 50f)]
        private float thickness = 1f;
        /// <summary>
        /// 화살표 머리 두께 (화살표 머리 길이 = 머리 두께 * Sclar Factor)
        /// </summary>
        [SerializeField, Range(.1f, 100f)]
        private float sclar = 2.5f;

        /// <summary>
        /// 화살표 머리 최소 두께 (두께 * Sclar Factor 최소 값)
        /// </summary>
        [SerializeField]
        private float minArrowWidth = 15f;

        [SerializeField]
        private Vector3 startTailorPosition = Vector3.zero;
        [SerializeField]
        private Vector3 endTailorPosition = Vector3.zero;
        /// <summary>
        /// Distance between the anchors, refreshed on each draw and used to cap the head length.
        /// </summary>
        [SerializeField]
        private float tailorDistance;
        /// <summary>
        /// Holds at most one pending resize; StartUpdateRectTransform stops the previous one before
        /// starting another, so only the latest size is applied.
        /// </summary>
        private Coroutine UpdateRectTransformCoroutine;

        #region "Getter / Setter"
        /// <summary>
        /// Only Thickness marks the vertices dirty; Sclar and MinArrowWidth take effect at the next
        /// rebuild.
        /// </summary>
        public float Thickness
        {
            get { return thickness; }
            set
            {
                thickness = value;
                SetVerticesDirty();
            }
        }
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
        public float TailorDistance
        {
            get { return tailorDistance; }
            set
            {
                tailorDistance = value;
            }
        }
        #endregion

        /// <summary>
        /// Finds the TailorMeasure under the parent Canvas, including inactive objects, and pushes
        /// the saved anchor positions to it so the anchors are restored.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            tailorMeasure = GetComponentInParent<Canvas>(true).GetComponentInChildren<TailorMeasure>(true);

            if (tailorMeasure != null)
            {
                tailorMeasure.ConfigTailorPosition(StartTailorPosition, EndTailorPosition);
            }
        }

        /// <summary>
        /// Does nothing without a measure or a TailorInfo; otherwise lays out the anchors and
        /// requests a mesh and material rebuild.
        /// </summary>
        public void UpdateTailor()
        {
            if (tailorMeasure != null)
            {
                var tailorInfo = tailorMeasure.Get();
                if (tailorInfo == null) return;

                ToTranslation(tailorInfo);
                SetVerticesDirty();
                SetMaterialDirty();
            }
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();

            var rect = MeasureRect();
            DrawFigure(vh, rect, color);
            // Compares the RectTransform width with thickness * sclar and, when they differ,
            // resizes at the end of the frame rather than while the mesh is being populated.
            float height = thickness * sclar;

            if(GetComponent<RectTransform>().sizeDelta.x != height)
            StartUpdateRectTransform(height);

            Changed.Value = !Changed.Value;

        }

        private void DrawFigure(VertexHelper vh, FigureRect rect, Color color)
        {
            if (tailorMeasure != null)
            {
                var tailorInfo = tailorMeasure.Get();
                if (tailorInfo == null) return;

                // Mirrors the live anchors each draw: bottom is the start and top the end, as in
                // ToTranslation.
                startTailorPosition = tailorInfo.bottomRectTransform.position;
                endTailorPosition = tailorInfo.topRectTransform.position;
                tailorDistance = tailorInfo.distance;
            }

            // Apex of the head: the centre of the rect's top edge.
            var pivot = ((rect.leftTop + rect.rightTop) * 0.5f);
            var height = thickness * sclar;
            // Example: thickness 4 and sclar 2.5 give a shaft width of 10 and a head of max(25,
            // 15) = 25. With a tailorDistance of 20 the check below cuts the head to 20, while a
            // head already at minArrowWidth is never cut.
            var headWidth = Mathf.Max(height * sclar, minArrowWidth);

            // 꼬리만큼 높이 줄여줌
            if (headWidth > tailorDistance && headWidth > minArrowWidth)
            {
                headWidth = tailorDistance;
            }

            // The head's base lies headWidth below the apex and is headWidth wide; pivot2 is its
            // centre, where the shaft ends.
            var pivot2 = new Vector2(pivot.x, pivot.y - headWidth);
            var leftBottom = new Vector2(pivot.x - (headWidth * 0.5f), pivot.y - headWidth);
            var rightBottom = new Vector2(pivot.x + (headWidth * 0.5f), pivot.y - headWidth);
            AddTriangle(vh, leftBottom, rightBottom, pivot, color);

            var rightTop = new Vector2(pivot2.x + (height * 0.5f), pivot2.y);
            // Shaft corners: the bottom centre shifted half the width left, and the head base's
            // centre shifted half the width right, so the shaft is height wide.
            var leftBottom2 = ((rect.leftBottom + rect.rightBottom) * 0.5f) + new Vector2(-height * 0.5f, 0f);
            AddRect(vh, leftBottom2, rightTop, color);

        }

        /// <summary>
        /// Places the root object at the anchors' midpoint, rotated by the angle from end to start.
        /// It sizes this RectTransform from thickness * sclar and the anchor distance, so the rect
        /// spans the two anchors.
        /// </summary>
        private void ToTranslation(TailorInfo t)
        {
            float angle = t.end.AngleTo(t.start);
            GetComponent<RectTransform>().SetSizeDelta(thickness * sclar, t.distance);
            t.rootRectTransform.position = ((t.end + t.start) * 0.5f);
            t.rootRectTransform.rotation = Quaternion.Euler(0, 0, angle);
            t.bottomRectTransform.position = t.start;
            t.topRectTransform.position = t.end;
        }


        private void StartUpdateRectTransform(float height)
        {
            StopUpdateRectTransform();
            UpdateRectTransformCoroutine = StartCoroutine(UpdateRectTransform(height));
        }

        private void StopUpdateRectTransform()
        {
            if (UpdateRectTransformCoroutine != null)
            {
                StopCoroutine(UpdateRectTransformCoroutine);
                UpdateRectTransformCoroutine = null;
            }
        }

        /// <summary>
        /// Waits for the end of the frame before applying the new size, which keeps the change out
        /// of the current mesh build.
        /// </summary>
        private IEnumerator UpdateRectTransform(float height)
        {
            yield return new WaitForEndOfFrame();
            GetComponent<RectTransform>().SetSizeDelta(height);
        }
    }
}
