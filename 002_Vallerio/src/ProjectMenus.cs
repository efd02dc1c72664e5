/// <summary>
/// Project menu entries with ProgramMenu labels; Close and Publish carry the true flag, while Save
/// and Save As carry false.
/// </summary>
public enum ProjectMenus
{
    [ProgramMenu("Save", MenuItemType.Default, false)]
    Save,

    [ProgramMenu("Save As", MenuItemType.Default, false)]
    SaveAs,

    [ProgramMenu("Close", MenuItemType.Default, true)]
    Close,

    [ProgramMenu("Publish", MenuItemType.Default, true)]
    Publish
}
