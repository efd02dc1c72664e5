/// <summary>
/// Help menu entries; both are Default items with the ProgramMenu flag true.
/// </summary>
public enum HelpMenus
{
    [ProgramMenu("Guide", MenuItemType.Default, true)]
    Guide,

    [ProgramMenu("Release Note", MenuItemType.Default, true)]
    ReleaseNote
}
