// Stand-in for the content service: the records it keeps, stored as JSON files (and upload bytes) in a data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

class Asset
{
    public int Id { get; set; }
    public string MainCategory { get; set; }
    public string SubCategory { get; set; }
    public string Name { get; set; }
    public string CreatedAt { get; set; }
}

class Theme
{
    public string ProjectId { get; set; }
    public string ProjectName { get; set; }
    public string SpaceId { get; set; }
    public string PlaceId { get; set; }
    public string SpotId { get; set; }
    public string ThemeName { get; set; }
    public string ThemeDescription { get; set; }
    public string ThemeThumbnailUri { get; set; }
    public string Publisher { get; set; }
    public string PublishedAt { get; set; }
    public bool Hidden { get; set; }
    public string Owner { get; set; }
}

// One TUS upload. Kind: "catalog" or "bundle" (of an asset), "theme" (a project file), "resource" (a project
// resource such as a thumbnail) or "file" (made by a plain TUS creation request).
class Upload
{
    public string Uuid { get; set; }
    public string Kind { get; set; }
    public string FileName { get; set; }
    public long Length { get; set; }
    public long Offset { get; set; }
    public int? AssetId { get; set; }
    public string Os { get; set; }
    public string CatalogUuid { get; set; }
    public string ProjectId { get; set; }
    public string CreatedAt { get; set; }
    public string UpdatedAt { get; set; }
    [JsonIgnore]
    public bool Complete => Offset == Length;
}

class Store
{
    public static readonly JsonSerializerOptions Json = new JsonSerializerOptions(JsonSerializerDefaults.Web) { WriteIndented = true };

    public readonly object Gate = new object();
    public readonly string Root;
    public readonly Dictionary<int, Asset> Assets = new Dictionary<int, Asset>();
    public readonly Dictionary<string, Theme> Themes = new Dictionary<string, Theme>();
    public readonly Dictionary<string, Upload> Uploads = new Dictionary<string, Upload>();

    public Store(string root)
    {
        Root = root;
        foreach (var a in Load<Asset>("assets"))
        {
            Assets[a.Id] = a;
        }
        foreach (var t in Load<Theme>("themes"))
        {
            Themes[t.ProjectId] = t;
        }
        foreach (var u in Load<Upload>("uploads"))
        {
            Uploads[u.Uuid] = u;
        }
    }

    public static string Now => DateTime.UtcNow.ToString("o");

    public string BytesPath(string uuid) => Path.Combine(Root, "uploads", uuid + ".bin");

    public void Save(Asset a) => Save("assets", a.Id.ToString(), a);
    public void Save(Theme t) => Save("themes", t.ProjectId, t);
    public void Save(Upload u) => Save("uploads", u.Uuid, u);

    // The caller fills in the rest and saves it.
    public Upload NewUpload(string kind, string fileName, long length)
    {
        var u = new Upload { Uuid = Guid.NewGuid().ToString("N"), Kind = kind, FileName = fileName, Length = length, CreatedAt = Now };
        u.UpdatedAt = u.CreatedAt;
        File.WriteAllBytes(BytesPath(u.Uuid), new byte[0]);
        Uploads[u.Uuid] = u;
        return u;
    }

    // The newest complete upload of each group (by file name, by os...).
    public static IEnumerable<Upload> Latest(IEnumerable<Upload> uploads, Func<Upload, string> key)
    {
        return uploads.GroupBy(key).Select(g => g.OrderBy(u => u.UpdatedAt).Last()).OrderBy(u => u.CreatedAt);
    }

    void Save(string kind, string id, object o)
    {
        File.WriteAllText(Path.Combine(Root, kind, id + ".json"), JsonSerializer.Serialize(o, o.GetType(), Json));
    }

    List<T> Load<T>(string kind)
    {
        var dir = Path.Combine(Root, kind);
        Directory.CreateDirectory(dir);
        return Directory.GetFiles(dir, "*.json").Select(f => JsonSerializer.Deserialize<T>(File.ReadAllText(f), Json)).ToList();
    }
}
