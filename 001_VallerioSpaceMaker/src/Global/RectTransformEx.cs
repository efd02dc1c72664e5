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
}
