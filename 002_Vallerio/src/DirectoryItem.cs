/*
 * A node in a name tree, where directory entries may hold child items.
 */
using System.Collections.Generic;

public class DirectoryItem
{
    public string Name { get; set; }
    public bool IsDirectory { get; set; }
    public List<DirectoryItem> Children { get; set; }
}
