/// <summary>
/// Item style passed to each ProgramMenu attribute: Default, HasDepth or Toggle.
/// </summary>
public enum MenuItemType
{
    Default,
    HasDepth,
    Toggle
}
