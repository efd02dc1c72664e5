/// <summary>
/// Point menu entries; Set Start Point is a Toggle item, and only Reset carries a true ProgramMenu
/// flag.
/// </summary>
public enum PointMenus
{
    [ProgramMenu("Set Start Point", MenuItemType.Toggle, false)]
    SetStartPoint,

    [ProgramMenu("Check Current Start Point", MenuItemType.Default, false)]
    CheckCurrentStartPoint,

    [ProgramMenu("Reset", MenuItemType.Default, true)]
    Reset
}
