/*
 * Describes a resource prepared for upload. It counts as ready once resourceRootPath is non-empty,
 * and only then are the keys built. For example, parts a, b, c and os d give the item key a/b/c/d
 * and the primary key a/b/c.
 */
using System.Collections.Generic;

public class StduioResourceDicretoryPath
{
    public List<string> filePaths;
}

[System.Serializable]
public class UploadReadyResource
{
    public string mainCategory;
    public string subCategory;

    public string name;

    public string os;

    public string catalogLocalPath;

    public string resourceRootPath;

    public List<StduioResourceDicretoryPath> directoryPaths = new();

    public bool isReady => !string.IsNullOrEmpty(resourceRootPath);

    public string itemPrimaryKey => isReady ? $"{mainCategory}/{subCategory}/{name}/{os}" : null;
    public string primaryKey => isReady ? $"{mainCategory}/{subCategory}/{name}" : null;
}
