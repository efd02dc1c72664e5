using System;
using UnityEngine;

/// <summary>
/// Base of the view models: its [DI] properties are filled when it is constructed, before the
/// subclass's constructor body runs.
/// </summary>
public abstract class Injector
{
    protected Injector()
    {
        InjectorImpl.ProcessInject(this);
    }
}

/// <summary>
/// A MonoBehaviour whose [DI] properties are filled in its constructor, so they are set before Awake
/// and OnEnable (ScreenInputTrigger does the same by hand).
/// </summary>
public abstract class InjectorBehaviour : MonoBehaviour
{
    protected InjectorBehaviour()
    {
        InjectorImpl.ProcessInject(this);
    }
}

/// <summary>
/// An InjectorBehaviour of which one lives at a time: Instance is the last one awoken, else one found
/// among the loaded objects, else a new object made to hold it.
/// </summary>
public abstract class InjectorSingleton<T> : InjectorBehaviour where T : InjectorSingleton<T>
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType<T>() ?? new GameObject(typeof(T).Name).AddComponent<T>();
            return instance;
        }
    }

    protected virtual void Awake()
    {
        instance = (T)this;
    }
}

/// <summary>
/// The DI scope of a scene, named by an enum value. Scene-scoped instances end with the scene itself
/// (InjectorImpl), so the component holds nothing.
/// </summary>
public abstract class SceneScope<TEnum> : MonoBehaviour where TEnum : Enum
{
}
