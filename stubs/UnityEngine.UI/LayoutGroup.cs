// Stand-in for UnityEngine.UI (Unity UI package): horizontal and vertical layout groups placing their children each frame;
// ContentSizeFitter and LayoutRebuilder as settings.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [System.Serializable]
    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
        public int horizontal => left + right;
        public int vertical => top + bottom;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        public RectOffset padding { get => m_Padding; set => m_Padding = value; }
        public TextAnchor childAlignment { get; set; }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;
        public bool childControlWidth { get; set; } = true;
        public bool childControlHeight { get; set; } = true;

        // After the scripts' LateUpdate, as Unity lays out before rendering: the shown children (but those whose
        // LayoutElement ignores layout) one after another from the padding's top-left corner, spacing apart, left to right
        // or top down. Each keeps its size along the way (a LayoutElement's preferred or min size where it gives one) and
        // fills the group's inner size across it where the group controls and expands that size.
        protected virtual void LateUpdate()
        {
            bool vertical = this is VerticalLayoutGroup;
            var inner = ((RectTransform)transform).rect.size - new Vector2(padding.horizontal, padding.vertical);
            float at = vertical ? padding.top : padding.left;
            foreach (Transform t in transform)
            {
                var element = t.GetComponent<LayoutElement>();
                if (!(t is RectTransform child) || !t.gameObject.activeInHierarchy || element != null && element.ignoreLayout)
                    continue;
                var size = child.rect.size;
                float given = element == null ? -1f : vertical ? Mathf.Max(element.preferredHeight, element.minHeight) : Mathf.Max(element.preferredWidth, element.minWidth);
                float along = given >= 0f ? given : vertical ? size.y : size.x;
                float across = vertical ? (childControlWidth && childForceExpandWidth ? inner.x : size.x) : (childControlHeight && childForceExpandHeight ? inner.y : size.y);
                child.anchorMin = child.anchorMax = new Vector2(0f, 1f);
                child.sizeDelta = vertical ? new Vector2(across, along) : new Vector2(along, across);
                child.anchoredPosition = vertical ? new Vector2(padding.left + child.pivot.x * across, -(at + (1f - child.pivot.y) * along))
                    : new Vector2(at + child.pivot.x * along, -(padding.top + (1f - child.pivot.y) * across));
                at += along + spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode
        {
            Unconstrained,
            MinSize,
            PreferredSize
        }

        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
    }

    public static class LayoutRebuilder
    {
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
        }

        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
