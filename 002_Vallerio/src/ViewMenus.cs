/// <summary>
/// View menu entries; Explorer, Properties and Tool box are Toggle items, while Full Screen is a
/// Default one.
/// </summary>
public enum ViewMenus
{
    [ProgramMenu("Explorer", MenuItemType.Toggle, false)]
    Explorer,
    [ProgramMenu("Properties", MenuItemType.Toggle, false)]
    Properties,

    [ProgramMenu("Tool box", MenuItemType.Toggle, true)]
    Toolbox,

    [ProgramMenu("Full Screen", MenuItemType.Default, false)]
    FullScreen
}
