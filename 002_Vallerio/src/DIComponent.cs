/// <summary>
/// Component kinds, with None as 0, the default for unset values.
/// </summary>
public enum DIComponent

{
    None,
    Gizmo,
    StudioScene,
    Hierarchy,
    ProjectLoadScene,
    XRStudioScene,
}
