/*
 * Kinds of target; None comes first, so a default TargetType is None.
 */
namespace ContentStudio
{
    public enum TargetType
    {
        None,
        Gizmo,
        Object,
        Poi,
        UIElement
    }
}
