/*
 * Loads a default sprite from Resources on first use, caches it, and compares sprites against it
 * by reference.
 */
using UnityEngine;

public static class EmptySprite
{
    private static Sprite instance;

    public static Sprite Get()
    {
        if (instance == null)
            instance = Resources.Load<Sprite>("procedural_ui_image_default_sprite");
        return instance;
    }

    public static bool IsEmptySprite(Sprite s)
    {
        return Get() == s;
    }
}
