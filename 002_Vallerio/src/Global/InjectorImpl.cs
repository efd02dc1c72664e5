using System;
using System.Collections.Generic;
using System.Reflection;
using UniToolBox;
using UnityEngine.SceneManagement;

/// <summary>
/// Fills the [DI] properties of an object. Every request for a class gets the same instance,
/// whatever scope or scope name it gives (the callers share one SpaceViewModel under the keys None
/// and StudioScene, and one XRStudioSceneViewModel under Inject, Project and Inherited). The class is
/// OriginType when given, else the property's type; it is made through its non-public parameterless
/// constructor. An instance made for a Singleton or GlobalScene request lives for the run; any other
/// ends with the scene that was active when it was made, and the next request in a new scene makes a
/// fresh one.
/// </summary>
public static class InjectorImpl
{
    private sealed class Entry
    {
        public object instance;
        // 0 for an instance that lives for the run.
        public int sceneHandle;
    }

    private static readonly Dictionary<Type, Entry> instances = new Dictionary<Type, Entry>();

    /// <summary>
    /// Sets each [DI] auto-property, get-only ones too, through its backing field.
    /// </summary>
    public static void ProcessInject(object target)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (var type = target.GetType(); type != null && type != typeof(object); type = type.BaseType)
        {
            foreach (var property in type.GetProperties(flags))
            {
                var mark = property.GetCustomAttribute<DIBase>();
                if (mark == null)
                    continue;
                var field = type.GetField("<" + property.Name + ">k__BackingField", flags);
                field.SetValue(target, Resolve(mark, property.PropertyType));
            }
        }
    }

    private static object Resolve(DIBase mark, Type propertyType)
    {
        var type = mark.OriginType ?? propertyType;
        int scene = SceneManager.GetActiveScene().handle;
        if (instances.TryGetValue(type, out var entry) && (entry.sceneHandle == 0 || entry.sceneHandle == scene))
            return entry.instance;

        bool forRun = mark.Scope == DIScope.Singleton || mark.Scope == DIScope.GlobalScene;
        entry = new Entry { instance = Activator.CreateInstance(type, true), sceneHandle = forRun ? 0 : scene };
        instances[type] = entry;
        return entry.instance;
    }
}
