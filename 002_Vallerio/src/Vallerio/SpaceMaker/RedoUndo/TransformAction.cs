/*
 * Records a GameObject's local transform, plus its RectTransform layout when it has one, as
 * snapshots from before and after an edit. Redo and Undo reapply the matching snapshot.
 * GenTransformData takes a snapshot, Equals compares two snapshots field by field, and the
 * constructor just stores the object and both snapshots.
 */
using UnityEngine;

namespace Vallerio.SpaceMaker.RedoUndo
{
    public class TransformAction : IRedoUndoAction
    {
        private readonly GameObject refObject;
        private readonly TransformData previous;
        private readonly TransformData current;

        /// <summary>
        /// Compares all seven fields with the types' own != operators and returns false on the
        /// first difference. Unity's vector and quaternion equality tolerates tiny float
        /// differences, so near-identical snapshots count as equal.
        /// </summary>
        public static bool Equals(TransformData a, TransformData b)
        {
            if (a.position != b.position)
            {
                return false;
            }

            if (a.rotation != b.rotation)
            {
                return false;
            }

            if (a.scale != b.scale)
            {
                return false;
            }

            if (a.pivot != b.pivot)
            {
                return false;
            }

            if (a.sizeDelta != b.sizeDelta)
            {
                return false;
            }

            if (a.anchorMin != b.anchorMin)
            {
                return false;
            }

            if (a.anchorMax != b.anchorMax)
            {
                return false;
            }

            return true;
        }

        public TransformAction(GameObject gameObject, TransformData previous, TransformData current)
        {
            refObject = gameObject;
            this.previous = previous;
            this.current = current;
        }

        public static TransformData GenTransformData(GameObject gameObject)
        {
            var transformData = new TransformData
            {
                position = gameObject.transform.localPosition,
                rotation = gameObject.transform.localRotation,
                scale = gameObject.transform.localScale,
            };
            // Rect fields are filled only for objects with a RectTransform; otherwise they keep
            // TransformData's defaults. The pattern match rejects a real null, and the second test
            // uses Unity's bool conversion to reject a destroyed component.
            if (gameObject.GetComponent<RectTransform>() is { } rectTransform && rectTransform)
            {
                transformData.pivot = rectTransform.pivot;
                transformData.sizeDelta = rectTransform.sizeDelta;
                transformData.anchorMin = rectTransform.anchorMin;
                transformData.anchorMax = rectTransform.anchorMax;
            }

            return transformData;
        }

        void IRedoUndoAction.Redo()
        {
            // A destroyed or unset object makes Redo do nothing, because Unity's bool conversion
            // is false for both.
            if (!refObject)
            {
                return;
            }

            refObject.transform.localPosition = current.position;
            refObject.transform.localRotation = current.rotation;
            refObject.transform.localScale = current.scale;
            // Rect layout is written back only if the object has a RectTransform now, whatever it
            // had when the snapshot was taken.
            if (refObject.GetComponent<RectTransform>() is { } rectTransform && rectTransform)
            {
                rectTransform.pivot = current.pivot;
                rectTransform.sizeDelta = current.sizeDelta;
                rectTransform.anchorMin = current.anchorMin;
                rectTransform.anchorMax = current.anchorMax;
            }
        }

        void IRedoUndoAction.Undo()
        {
            // Mirrors Redo, but applies the previous snapshot instead of the current one.
            if (!refObject)
            {
                return;
            }

            refObject.transform.localPosition = previous.position;
            refObject.transform.localRotation = previous.rotation;
            refObject.transform.localScale = previous.scale;
            if (refObject.GetComponent<RectTransform>() is { } rectTransform && rectTransform)
            {
                rectTransform.pivot = previous.pivot;
                rectTransform.sizeDelta = previous.sizeDelta;
                rectTransform.anchorMin = previous.anchorMin;
                rectTransform.anchorMax = previous.anchorMax;
            }
        }

        public string DetailInfo()
        {
            // Returns only the referenced object's name.
            return $"{refObject.name}";
        }
    }
}
