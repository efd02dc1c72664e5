using UnityEngine;

public static class RectTransformEx
{
    /// <summary>
    /// Sets the size delta; a side left out keeps its current value.
    /// </summary>
    public static void SetSizeDelta(this RectTransform rectTransform, float? width = null, float? height = null)
    {
        var size = rectTransform.sizeDelta;
        rectTransform.sizeDelta = new Vector2(width ?? size.x, height ?? size.y);
    }

    /// <summary>
    /// Inset of the left edge from its anchor (offsetMin.x).
    /// </summary>
    public static void SetLeft(this RectTransform rectTransform, float left)
    {
        rectTransform.offsetMin = new Vector2(left, rectTransform.offsetMin.y);
    }

    /// <summary>
    /// Inset of the right edge from its anchor (offsetMax.x = -right).
    /// </summary>
    public static void SetRight(this RectTransform rectTransform, float right)
    {
        rectTransform.offsetMax = new Vector2(-right, rectTransform.offsetMax.y);
    }

    /// <summary>
    /// Inset of the top edge from its anchor (offsetMax.y = -top).
    /// </summary>
    public static void SetTop(this RectTransform rectTransform, float top)
    {
        rectTransform.offsetMax = new Vector2(rectTransform.offsetMax.x, -top);
    }

    /// <summary>
    /// Resizes the rect, on the axes asked, to the extent of its children's rects (active ones
    /// only unless includeInactive), keeping its anchors and pivot.
    /// </summary>
    public static void FitWithContentSize(this RectTransform rectTransform, bool includeInactive, bool horizontal, bool vertical)
    {
        float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
        foreach (Transform child in rectTransform)
        {
            if (!(child is RectTransform rt) || (!includeInactive && !child.gameObject.activeSelf))
                continue;
            var r = rt.rect;
            var p = rt.localPosition;
            var s = rt.localScale;
            minX = Mathf.Min(minX, p.x + r.xMin * s.x);
            maxX = Mathf.Max(maxX, p.x + r.xMax * s.x);
            minY = Mathf.Min(minY, p.y + r.yMin * s.y);
            maxY = Mathf.Max(maxY, p.y + r.yMax * s.y);
        }
        if (minX > maxX)
            return;
        var size = rectTransform.rect.size;
        var delta = rectTransform.sizeDelta;
        rectTransform.sizeDelta = new Vector2(horizontal ? delta.x + (maxX - minX) - size.x : delta.x,
            vertical ? delta.y + (maxY - minY) - size.y : delta.y);
    }
}
