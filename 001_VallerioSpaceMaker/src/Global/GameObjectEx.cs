using UnityEngine;

public static class GameObjectEx
{
    /// <summary>
    /// The object's component of type T, added first when it has none.
    /// </summary>
    public static T TryGetOrAddComponent<T>(this GameObject gameObject) where T : Component
    {
        return gameObject.TryGetComponent<T>(out var component) ? component : gameObject.AddComponent<T>();
    }
}
