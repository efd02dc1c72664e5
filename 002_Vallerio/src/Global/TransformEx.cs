using UnityEngine;

public static class TransformEx
{
    /// <summary>
    /// Whether target is this transform's object or one of its parents', as GetComponentInParent
    /// looks.
    /// </summary>
    public static bool FindInParent(this Transform transform, GameObject target)
    {
        for (var t = transform; t != null; t = t.parent)
        {
            if (t.gameObject == target)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Destroys every child object (at the end of the frame, as Destroy does).
    /// </summary>
    public static void DestroyAllChildren(this Transform transform)
    {
        foreach (Transform child in transform)
            Object.Destroy(child.gameObject);
    }

    /// <summary>
    /// Shows or hides every direct child.
    /// </summary>
    public static void SetActiveAllChildren(this Transform transform, bool active)
    {
        foreach (Transform child in transform)
            child.gameObject.SetActive(active);
    }
}
