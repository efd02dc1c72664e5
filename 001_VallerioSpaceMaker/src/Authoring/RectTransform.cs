/*
 * Transform data extended with the pivot, size delta and anchors of a UI RectTransform.
 */
using UnityEngine;

namespace Vallerio.SpaceMaker.Authoring
{
    public class RectTransform : Transform
    {
        public Vector2 pivot;

        public Vector2 sizeDelta;

        public Vector2 anchorMin;
        public Vector2 anchorMax;
    }
}
