/*
 * Measures the span between two UI marker objects in world space and stores the result in one
 * reusable TailorInfo. Get first resolves the canvas and marker RectTransforms, then computes the
 * points and distance from them. ConfigTailorPosition moves the markers, so a later Get reflects
 * the new span.
 */
using UnityEngine;

namespace Vallerio.SpaceMaker.Graphics
{
    public class TailorInfo
    {
        public RectTransform rootRectTransform;

        public RectTransform bottomRectTransform;

        public RectTransform topRectTransform;

        public Vector2 start;

        public Vector2 end;

        public Vector2 center;

        public Vector2 absoluteSize;

        public float distance;
    }

    public class TailorMeasure : MonoBehaviour
    {
        [SerializeField] private GameObject bottomTailor;

        [SerializeField] private GameObject topTailor;

        /// <summary>
        /// Each Get call overwrites and returns this same instance, so a caller holding an earlier
        /// result sees it change.
        /// </summary>
        private readonly TailorInfo tailorInfo = new TailorInfo();

        public TailorInfo Get()
        {
            // Any exception in either step, such as a missing Canvas ancestor or an unassigned
            // marker, is swallowed and reported as null.
            try
            {
                ConfigRectTransform();
                Measure();
                return tailorInfo;
            }
            catch (System.Exception) { return null; }
        }

        private void ConfigRectTransform()
        {
            // GetComponentInParent also checks this object itself, so the root is the nearest
            // Canvas at or above it.
            tailorInfo.rootRectTransform = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
            tailorInfo.bottomRectTransform = bottomTailor.GetComponent<RectTransform>();
            tailorInfo.topRectTransform = topTailor.GetComponent<RectTransform>();
        }

        private void Measure()
        {
            tailorInfo.start = tailorInfo.bottomRectTransform.position;

            tailorInfo.end = tailorInfo.topRectTransform.position;

            // Midpoint of the two markers, e.g. start (0,0) and end (4,2) give center (2,1).
            tailorInfo.center = (tailorInfo.start + tailorInfo.end) * 0.5f;

            tailorInfo.absoluteSize = Vector2Ex.Abs(tailorInfo.start - tailorInfo.end);

            // The Vector3 result narrows to Vector2, dropping z, and the Vector2 products below
            // multiply per component.
            Vector2 inverseScale = Vector3Ex.Divide(transform.lossyScale, 1.0f);

            tailorInfo.distance = Vector2.Distance(tailorInfo.start * inverseScale, tailorInfo.end * inverseScale);
        }

        public void ConfigTailorPosition(Vector2 startTailorPosition, Vector2 endTailorPosition)
        {
            topTailor.transform.position = endTailorPosition;
            
            bottomTailor.transform.position = startTailorPosition;
        }
    }
}
