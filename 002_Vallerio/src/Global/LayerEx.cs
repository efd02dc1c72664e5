using UnityEngine;

public static class LayerEx
{
    /// <summary>
    /// Whether the layer is one of the mask's layers.
    /// </summary>
    public static bool IsValid(LayerMask mask, int layer) => (mask.value & (1 << layer)) != 0;
}
