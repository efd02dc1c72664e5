/// <summary>
/// Auto-play view modes; the default value 0 is Edit.
/// </summary>
public enum AutoPlayViewMode
{
    Edit,
    Published,
    Preview,
}
