/*
 * Plain holder for a transform's position, rotation and scale plus RectTransform pivot, size and
 * anchors.
 */
using UnityEngine;

namespace Vallerio.SpaceMaker.RedoUndo
{
    public class TransformData
    {
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 scale;
        public Vector2 pivot;
        public Vector2 sizeDelta;
        public Vector2 anchorMin;
        public Vector2 anchorMax;
    }
}
