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
}
