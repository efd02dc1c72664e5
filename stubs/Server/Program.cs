// Stand-in for the content service that the authoring client calls (asset containers and their Addressables builds,
// studio themes and their files, TUS uploads, resource download info and downloads), on 127.0.0.1.
// Run: dotnet run --project stubs/Server -- [--urls http://127.0.0.1:5080] [--data <dir>]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
{
    builder.WebHost.UseUrls("http://127.0.0.1:5080");
}
builder.WebHost.ConfigureKestrel(o => o.Limits.MaxRequestBodySize = null);
var store = new Store(builder.Configuration["data"] ?? Directory.CreateTempSubdirectory("content-service-").FullName);
var types = new FileExtensionContentTypeProvider();
var app = builder.Build();
app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine("listening on " + string.Join(" ", app.Urls)));

// Every route needs "Authorization: Bearer <token>"; downloads take the "token" header instead, as the client sends.
app.Use(async (ctx, next) =>
{
    var req = ctx.Request;
    var ok = req.Method == "OPTIONS" || IsBearer(req.Headers["Authorization"])
        || (req.Path.StartsWithSegments("/download") && IsBearer(req.Headers["token"]));
    if (!ok)
    {
        ctx.Response.StatusCode = 401;
        return;
    }
    await next();
});

// Asset containers.
app.MapPost("/assets", async ctx =>
{
    var body = await Body<ContainerRequest>(ctx);
    if (body == null)
    {
        ctx.Response.StatusCode = 400;
        return;
    }
    Asset a;
    lock (store.Gate)
    {
        a = new Asset { Id = store.Assets.Keys.DefaultIfEmpty(0).Max() + 1, MainCategory = body.MainCategory, SubCategory = body.SubCategory, Name = body.Name, CreatedAt = Store.Now };
        store.Assets[a.Id] = a;
        store.Save(a);
    }
    await ctx.Response.WriteAsJsonAsync(a.Id);
});

app.MapGet("/assets/{id:long}", async ctx =>
{
    object meta = null;
    lock (store.Gate)
    {
        Asset a;
        if (store.Assets.TryGetValue((int)long.Parse((string)ctx.Request.RouteValues["id"]), out a))
        {
            meta = AssetMeta(a, ctx.Request.Query["os"], Base(ctx));
        }
    }
    await Reply(ctx, meta);
});

app.MapGet("/assets", async ctx =>
{
    var q = ctx.Request.Query;
    string main = q["mainCategory"], sub = q["subCategory"], os = q["os"];
    List<object> list;
    lock (store.Gate)
    {
        list = store.Assets.Values.OrderBy(a => a.Id)
            .Where(a => (string.IsNullOrEmpty(main) || a.MainCategory == main) && (string.IsNullOrEmpty(sub) || a.SubCategory == sub))
            // Asked for an os, only the assets with a build for it.
            .Where(a => string.IsNullOrEmpty(os) || store.Uploads.Values.Any(u => u.Complete && u.AssetId == a.Id && u.Kind == "catalog" && u.Os == os))
            .Select(a => AssetMeta(a, os, Base(ctx))).ToList();
    }
    await ctx.Response.WriteAsJsonAsync(list);
});

// A catalog upload (no catalogUuid) or a file of the build whose catalog catalogUuid names.
app.MapPost("/assets/tusUpload", async ctx =>
{
    var body = await Body<AssetUploadRequest>(ctx);
    string os = ctx.Request.Query["os"], catalogUuid = ctx.Request.Query["catalogUuid"];
    if (body == null || body.Resource == null || string.IsNullOrEmpty(os))
    {
        ctx.Response.StatusCode = 400;
        return;
    }
    Upload u = null;
    lock (store.Gate)
    {
        int id;
        Upload catalog = null;
        if (int.TryParse(body.AssetId, out id) && store.Assets.ContainsKey(id)
            && (string.IsNullOrEmpty(catalogUuid) || (store.Uploads.TryGetValue(catalogUuid, out catalog) && catalog.Kind == "catalog" && catalog.AssetId == id)))
        {
            u = store.NewUpload(catalog == null ? "catalog" : "bundle", body.Resource.Filename, body.Resource.Length);
            u.AssetId = id;
            u.Os = os;
            u.CatalogUuid = catalog?.Uuid;
            store.Save(u);
        }
    }
    await Reply(ctx, u == null ? null : UploadReply(ctx, u));
});

// Studio themes (projects).
app.MapPost("/v2/users/studio/themes", async ctx =>
{
    var body = await Body<ThemeRequest>(ctx);
    if (body == null)
    {
        ctx.Response.StatusCode = 400;
        return;
    }
    Theme t;
    lock (store.Gate)
    {
        var next = store.Themes.Keys.Select(long.Parse).DefaultIfEmpty(1000).Max() + 1;
        t = new Theme { ProjectId = next.ToString(), ProjectName = body.ProjectName, Publisher = body.Nickname, SpaceId = body.SpaceId, PlaceId = body.PlaceId, SpotId = body.SpotId, PublishedAt = Store.Now, Owner = ctx.Request.Headers["Authorization"] };
        store.Themes[t.ProjectId] = t;
        store.Save(t);
    }
    // Project ids are digits only, written bare: the body reads as the id both as text and as JSON.
    ctx.Response.ContentType = "application/json";
    await ctx.Response.WriteAsync(t.ProjectId);
});

app.MapGet("/v2/users/studio/themes", async ctx =>
{
    var q = ctx.Request.Query;
    var mine = string.Equals(q["mytheme"], "true", StringComparison.OrdinalIgnoreCase);
    string owner = ctx.Request.Headers["Authorization"];
    List<object> list;
    lock (store.Gate)
    {
        list = store.Themes.Values.OrderBy(t => long.Parse(t.ProjectId))
            .Where(t => Match(q["spaceId"], t.SpaceId) && Match(q["placeId"], t.PlaceId) && Match(q["spotId"], t.SpotId)
                && Match(q["projectId"], t.ProjectId) && (!mine || t.Owner == owner))
            .Select(t => ThemeReply(t, Base(ctx))).ToList();
    }
    await ctx.Response.WriteAsJsonAsync(list);
});

app.MapPatch("/v2/users/studio/themes/{projectId}", async ctx =>
{
    var body = await Body<ThemeUpdateRequest>(ctx);
    if (body == null)
    {
        ctx.Response.StatusCode = 400;
        return;
    }
    Theme t;
    lock (store.Gate)
    {
        if (store.Themes.TryGetValue((string)ctx.Request.RouteValues["projectId"], out t))
        {
            t.ThemeName = body.ThemeName ?? t.ThemeName;
            t.ThemeDescription = body.ThemeDescription ?? t.ThemeDescription;
            t.ThemeThumbnailUri = body.ThemeThumbnailUri ?? t.ThemeThumbnailUri;
            t.Publisher = body.Nickname ?? t.Publisher;
            store.Save(t);
        }
    }
    if (t == null)
    {
        ctx.Response.StatusCode = 404;
        return;
    }
    ctx.Response.ContentType = "application/json";
    await ctx.Response.WriteAsync(t.ProjectId);
});

app.MapPost("/v2/assets/studio/themes/tusUpload", ctx => ProjectUpload(ctx, "theme"));
app.MapPost("/v2/assets/studio/resources/tusUpload", ctx => ProjectUpload(ctx, "resource"));

// Resource URIs resolve to download info; downloads serve the bytes. The files of an Addressables build are also
// served under their catalog's uuid, so a catalog can name its bundles relative to itself.
app.MapGet("/resources/{id}", async ctx =>
{
    Upload u;
    lock (store.Gate)
    {
        store.Uploads.TryGetValue((string)ctx.Request.RouteValues["id"], out u);
    }
    await Reply(ctx, u == null ? null : new { type = "remote", uri = DownloadUrl(Base(ctx), u) });
});

app.MapGet("/download/{id}/{name}", async ctx =>
{
    string id = (string)ctx.Request.RouteValues["id"], name = (string)ctx.Request.RouteValues["name"];
    Upload u;
    lock (store.Gate)
    {
        if (!store.Uploads.TryGetValue(id, out u) || u.FileName != name)
        {
            u = store.Uploads.Values.Where(x => x.CatalogUuid == id && x.FileName == name && x.Complete).OrderBy(x => x.UpdatedAt).LastOrDefault();
        }
    }
    if (u == null || !u.Complete)
    {
        ctx.Response.StatusCode = 404;
        return;
    }
    string type;
    ctx.Response.ContentType = types.TryGetContentType(u.FileName, out type) ? type : "application/octet-stream";
    ctx.Response.ContentLength = u.Length;
    await ctx.Response.SendFileAsync(store.BytesPath(u.Uuid));
});

// TUS 1.0.0 (core, creation, checksum/sha1) at /files.
app.MapMethods("/files/{id?}", new[] { "OPTIONS" }, ctx =>
{
    var h = ctx.Response.Headers;
    h["Tus-Resumable"] = "1.0.0";
    h["Tus-Version"] = "1.0.0";
    h["Tus-Extension"] = "creation,checksum";
    h["Tus-Checksum-Algorithm"] = "sha1";
    ctx.Response.StatusCode = 204;
    return Task.CompletedTask;
});

app.MapPost("/files", async ctx =>
{
    long length;
    if (!Resumable(ctx))
    {
        return;
    }
    if (!long.TryParse(ctx.Request.Headers["Upload-Length"], out length) || length < 0)
    {
        ctx.Response.StatusCode = 400;
        return;
    }
    var meta = new Dictionary<string, string>();
    foreach (var pair in ((string)ctx.Request.Headers["Upload-Metadata"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
    {
        var kv = pair.Trim().Split(' ');
        meta[kv[0]] = kv.Length > 1 ? Encoding.UTF8.GetString(Convert.FromBase64String(kv[1])) : "";
    }
    Upload u;
    lock (store.Gate)
    {
        string name;
        u = store.NewUpload("file", meta.TryGetValue("filename", out name) ? name : "file", length);
        store.Save(u);
    }
    ctx.Response.Headers["Location"] = Base(ctx) + "/files/" + u.Uuid;
    ctx.Response.StatusCode = 201;
});

app.MapMethods("/files/{id}", new[] { "HEAD" }, ctx =>
{
    Upload u;
    if (Resumable(ctx) && Find(ctx, out u))
    {
        ctx.Response.Headers["Upload-Offset"] = u.Offset.ToString();
        ctx.Response.Headers["Upload-Length"] = u.Length.ToString();
        ctx.Response.Headers["Cache-Control"] = "no-store";
    }
    return Task.CompletedTask;
});

app.MapPatch("/files/{id}", async ctx =>
{
    Upload u;
    long offset;
    if (!Resumable(ctx) || !Find(ctx, out u))
    {
        return;
    }
    if (ctx.Request.ContentType != "application/offset+octet-stream")
    {
        ctx.Response.StatusCode = 415;
        return;
    }
    if (!long.TryParse(ctx.Request.Headers["Upload-Offset"], out offset))
    {
        ctx.Response.StatusCode = 400;
        return;
    }
    var data = new MemoryStream();
    await ctx.Request.Body.CopyToAsync(data);
    string checksum = ctx.Request.Headers["Upload-Checksum"];
    if (!string.IsNullOrEmpty(checksum))
    {
        var parts = checksum.Split(' ');
        if (parts[0] != "sha1" || parts.Length < 2)
        {
            ctx.Response.StatusCode = 400;
            return;
        }
        if (Convert.ToBase64String(SHA1.HashData(data.ToArray())) != parts[1])
        {
            ctx.Response.StatusCode = 460;
            return;
        }
    }
    lock (store.Gate)
    {
        if (offset != u.Offset)
        {
            ctx.Response.StatusCode = 409;
            return;
        }
        if (offset + data.Length > u.Length)
        {
            ctx.Response.StatusCode = 400;
            return;
        }
        using (var file = new FileStream(store.BytesPath(u.Uuid), FileMode.Open, FileAccess.Write))
        {
            file.Position = offset;
            data.WriteTo(file);
        }
        u.Offset += data.Length;
        u.UpdatedAt = Store.Now;
        store.Save(u);
        Theme t;
        if (u.Complete && u.Kind == "theme" && store.Themes.TryGetValue(u.ProjectId, out t))
        {
            t.PublishedAt = u.UpdatedAt;
            store.Save(t);
        }
    }
    ctx.Response.Headers["Upload-Offset"] = u.Offset.ToString();
    ctx.Response.StatusCode = 204;
});

app.Run();

static bool IsBearer(string header) => header != null && header.StartsWith("Bearer ") && header.Substring(7).Trim().Length > 0;

static bool Match(string wanted, string value) => string.IsNullOrEmpty(wanted) || wanted == value;

static string Base(HttpContext ctx) => ctx.Request.Scheme + "://" + ctx.Request.Host;

static string DownloadUrl(string b, Upload u) => b + "/download/" + u.Uuid + "/" + Uri.EscapeDataString(u.FileName);

static async Task<T> Body<T>(HttpContext ctx) where T : class
{
    try
    {
        return await JsonSerializer.DeserializeAsync<T>(ctx.Request.Body, Store.Json);
    }
    catch (JsonException)
    {
        return null;
    }
}

// Writes the reply as JSON, or 404 when there is none (an unknown id).
static Task Reply(HttpContext ctx, object reply)
{
    if (reply == null)
    {
        ctx.Response.StatusCode = 404;
        return Task.CompletedTask;
    }
    return ctx.Response.WriteAsJsonAsync(reply);
}

object UploadReply(HttpContext ctx, Upload u) => new { tusUploadUri = Base(ctx) + "/files/" + u.Uuid, resourceUri = Base(ctx) + "/resources/" + u.Uuid };

async Task ProjectUpload(HttpContext ctx, string kind)
{
    var body = await Body<ProjectUploadRequest>(ctx);
    if (body == null || body.Resource == null)
    {
        ctx.Response.StatusCode = 400;
        return;
    }
    Upload u = null;
    lock (store.Gate)
    {
        if (body.ProjectId != null && store.Themes.ContainsKey(body.ProjectId))
        {
            u = store.NewUpload(kind, body.Resource.Filename, body.Resource.Length);
            u.ProjectId = body.ProjectId;
            store.Save(u);
        }
    }
    await Reply(ctx, u == null ? null : UploadReply(ctx, u));
}

// An asset's meta, with one resource entry per os (the newest complete catalog and the files uploaded with it).
object AssetMeta(Asset a, string os, string b)
{
    var done = store.Uploads.Values.Where(u => u.Complete && u.AssetId == a.Id).ToList();
    var resources = Store.Latest(done.Where(u => u.Kind == "catalog" && (string.IsNullOrEmpty(os) || u.Os == os)), u => u.Os).Select(c =>
    {
        var files = Store.Latest(done.Where(u => u.Kind == "bundle" && u.CatalogUuid == c.Uuid), u => u.FileName).ToList();
        var hash = files.LastOrDefault(u => u.FileName.EndsWith(".hash"));
        return new
        {
            os = c.Os,
            catalogUri = b + "/resources/" + c.Uuid,
            hashUri = hash == null ? null : b + "/resources/" + hash.Uuid,
            bundleUris = files.Where(u => u != hash).Select(u => b + "/resources/" + u.Uuid).ToList()
        };
    }).ToList();
    return new { id = a.Id, mainCategory = a.MainCategory, subCategory = a.SubCategory, name = a.Name, createdAt = a.CreatedAt, resources };
}

// A theme as listed, with its files (the newest complete upload of each file name) as direct download URLs.
object ThemeReply(Theme t, string b)
{
    var files = Store.Latest(store.Uploads.Values.Where(u => u.Complete && u.Kind == "theme" && u.ProjectId == t.ProjectId), u => u.FileName);
    return new
    {
        projectId = t.ProjectId, projectName = t.ProjectName, spaceId = t.SpaceId, placeId = t.PlaceId, spotId = t.SpotId,
        themeName = t.ThemeName, themeDescription = t.ThemeDescription, themeThumbnailUri = t.ThemeThumbnailUri,
        publisher = t.Publisher, publishedAt = t.PublishedAt, hidden = t.Hidden,
        resources = files.Select(u => new
        {
            uuid = u.Uuid, dataUrl = DownloadUrl(b, u), originalFileName = u.FileName, fileExtension = Path.GetExtension(u.FileName).TrimStart('.'),
            description = (string)null, parents = t.ProjectId, assetResourceFileId = u.Uuid, createdAt = u.CreatedAt, updatedAt = u.UpdatedAt
        }).ToList()
    };
}

// Every TUS request but OPTIONS must say which protocol version it speaks.
static bool Resumable(HttpContext ctx)
{
    ctx.Response.Headers["Tus-Resumable"] = "1.0.0";
    if (ctx.Request.Headers["Tus-Resumable"] == "1.0.0")
    {
        return true;
    }
    ctx.Response.Headers["Tus-Version"] = "1.0.0";
    ctx.Response.StatusCode = 412;
    return false;
}

bool Find(HttpContext ctx, out Upload u)
{
    lock (store.Gate)
    {
        if (store.Uploads.TryGetValue((string)ctx.Request.RouteValues["id"], out u))
        {
            return true;
        }
    }
    ctx.Response.StatusCode = 404;
    return false;
}

class ContainerRequest
{
    public string MainCategory { get; set; }
    public string SubCategory { get; set; }
    public string Name { get; set; }
}

class ResourceMeta
{
    public string Filename { get; set; }
    public long Length { get; set; }
}

class AssetUploadRequest
{
    public string AssetId { get; set; }
    public ResourceMeta Resource { get; set; }
}

class ProjectUploadRequest
{
    public string ProjectId { get; set; }
    public ResourceMeta Resource { get; set; }
}

class ThemeRequest
{
    public string ProjectName { get; set; }
    public string Nickname { get; set; }
    public string PlaceId { get; set; }
    public string SpotId { get; set; }
    public string SpaceId { get; set; }
}

class ThemeUpdateRequest
{
    public string ThemeName { get; set; }
    public string ThemeDescription { get; set; }
    public string ThemeThumbnailUri { get; set; }
    public string Nickname { get; set; }
}
