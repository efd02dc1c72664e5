/// <summary>
/// How long a [DI] instance lives. Singleton and GlobalScene instances live for the whole run; every
/// other scope ends with the scene that was active when the instance was made.
/// </summary>
public enum DIScope
{
    Scene,
    Inject,
    Inherited,
    TypeScope,
    object_gameObject,
    Project,
    Studio,
    XRStudioScene,
    GlobalScene,
    Singleton,
}
