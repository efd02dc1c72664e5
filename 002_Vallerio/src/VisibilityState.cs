/// <summary>
/// Show, Hide or Disable; Show is the default value 0.
/// </summary>
public enum VisibilityState
{
    Show,
    Hide,
    Disable
}
