// Stand-in for UnityEngine (Unity engine core): Resources, assets by path; missing art loads as a blank placeholder.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        // The same instance for the same path, as Unity returns the one loaded asset.
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (assets.TryGetValue(path, out var asset) && systemTypeInstance.IsInstanceOfType(asset))
                return asset;
            asset = Placeholder(systemTypeInstance);
            if (asset != null)
            {
                asset.name = System.IO.Path.GetFileName(path);
                assets[path] = asset;
            }
            return asset;
        }

        static Object Placeholder(Type type)
        {
            if (type == typeof(Texture2D))
                return new Texture2D(4, 4);
            if (type == typeof(Sprite))
                return Sprite.Create(new Texture2D(4, 4), new Rect(0f, 0f, 4f, 4f), new Vector2(0.5f, 0.5f));
            if (type == typeof(Material))
                return new Material(Shader.Find("Standard"));
            return null;
        }
    }
}
