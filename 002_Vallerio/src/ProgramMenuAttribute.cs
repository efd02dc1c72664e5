/*
 * Menu attribute holding a label, an item type and a group-end flag, which MenuItemView reads to
 * lay out a row.
 */
using System;

public class ProgramMenuAttribute : Attribute 
{
    public string description { get; private set; }
    public MenuItemType itemType { get; private set; }
    public bool isLastOfGroup { get; private set; }

    /// <summary>
    /// Internal, so only this assembly can use it.
    /// </summary>
    internal ProgramMenuAttribute(string description, MenuItemType itemType, bool isLastOfGroup=false)
    {
        this.description = description;
        this.itemType = itemType;
        this.isLastOfGroup = isLastOfGroup;
    }
}
