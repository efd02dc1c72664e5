/*
 * Holds the upload bookkeeping that is saved to JSON: one map from item key to its prepared
 * resource, and one from container key to the remote asset id.
 */
using System;

[Serializable]
public class StudioResourceLocalMeta
{
    public SerializableDictionary<string, UploadReadyResource> resourceMeta;
    public SerializableDictionary<string, long> assetIds;

    public UploadReadyResource GetMeta(string itemPrimaryKey)
    {
        return resourceMeta.TryGetValue(itemPrimaryKey, out var meta) ? meta : null;
    }

    /// <summary>
    /// Returns null instead of throwing on a missing key, so a caller can chain ?? and create a
    /// container only when no id is stored.
    /// </summary>
    public long? GetAssetId(string primaryKey)
    {
        return assetIds.TryGetValue(primaryKey, out var assetId) ? assetId : (long?)null;
    }

    /// <summary>
    /// Both Add methods overwrite the value on a repeated key rather than throwing.
    /// </summary>
    public void AddMeta(string itemPrimaryKey, UploadReadyResource meta)
    {
        if (resourceMeta.ContainsKey(itemPrimaryKey))
        {
            resourceMeta[itemPrimaryKey] = meta;
            return;
        }
        
        resourceMeta.Add(itemPrimaryKey, meta);
    }

    public void AddAssetId(string primaryKey, long assetId)
    {
        if (assetIds.ContainsKey(primaryKey))
        {
            assetIds[primaryKey] = assetId;
            return;
        }
        
        assetIds.Add(primaryKey, assetId);
    }

    public StudioResourceLocalMeta()
    {
        resourceMeta = new SerializableDictionary<string, UploadReadyResource>();
        assetIds = new SerializableDictionary<string, long>();
    }
}
