/// <summary>
/// Edit menu entries; each ProgramMenu attribute gives a label, a MenuItemType and a flag that is
/// true only on Redo and Paste.
/// </summary>
public enum EditMenus
{
    [ProgramMenu("Undo", MenuItemType.Default, false)]
    Undo,

    [ProgramMenu("Redo", MenuItemType.Default, true)]
    Redo,

    [ProgramMenu("Copy", MenuItemType.Default, false)]
    Copy,

    [ProgramMenu("Paste", MenuItemType.Default, true)]
    Paste,

    [ProgramMenu("Delete", MenuItemType.Default, false)]
    Delete
}
