// Stand-in for Unity Addressables (UnityEngine.AddressableAssets): content catalogs read from a plain JSON file or URL, plain asset loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.Networking;
using UnityEngine.ResourceManagement;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace UnityEngine.AddressableAssets
{
    // Catalog format (JSON):
    //   { "locatorId": "optional, defaults to the catalog path",
    //     "locations": [ { "primaryKey": "Chair", "internalId": "where the asset lives",
    //                      "resourceType": "UnityEngine.GameObject", "providerId": "optional",
    //                      "keys": [ "optional further keys: labels, guids" ] } ] }
    // A location is found by its primaryKey and by each of its keys.
    public static class Addressables
    {
        public enum MergeMode
        {
            None = 0,
            UseFirst = 0,
            Union = 1,
            Intersection = 2
        }

        static readonly ResourceManager resourceManager = new ResourceManager();
        static readonly List<IResourceLocator> locators = new List<IResourceLocator>();
        static readonly Dictionary<IResourceLocation, Object> loaded = new Dictionary<IResourceLocation, Object>();
        // A ScriptableObject location → its catalog's prefab (the first GameObject location), whose parts its data names.
        static readonly Dictionary<IResourceLocation, IResourceLocation> builds = new Dictionary<IResourceLocation, IResourceLocation>();

        // Called with every web request Addressables makes (here: remote catalogs), before it is sent.
        public static Action<UnityWebRequest> WebRequestOverride
        {
            get => resourceManager.WebRequestOverride;
            set => resourceManager.WebRequestOverride = value;
        }

        // A new run: no catalog loaded, no asset kept.
        internal static void Reset()
        {
            locators.Clear();
            loaded.Clear();
            builds.Clear();
        }

        // Reads a catalog from a local path, a file:// URL or an http(s) URL, and adds its locator to those searched.
        public static AsyncOperationHandle<IResourceLocator> LoadContentCatalogAsync(string catalogPath, string providerSuffix = null)
        {
            var op = new AsyncOp<IResourceLocator>();
            Fetch(catalogPath, data => AddCatalog(op, System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF'), catalogPath),
                e => op.Fail(new Exception("Unable to load content catalog " + catalogPath + ": " + e.Message)));
            return new AsyncOperationHandle<IResourceLocator>(op);
        }

        // The bytes at a local path, a file:// URL or an http(s) URL (requested as Addressables requests, through
        // WebRequestOverride).
        static void Fetch(string path, Action<byte[]> done, Action<Exception> fail)
        {
            if (path.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || path.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                var request = UnityWebRequest.Get(path);
                WebRequestOverride?.Invoke(request);
                request.SendWebRequest().completed += _ =>
                {
                    if (request.result != UnityWebRequest.Result.Success)
                        fail(new Exception(request.error));
                    else
                        done(request.downloadHandler.data);
                    request.Dispose();
                };
                return;
            }
            byte[] data;
            try
            {
                data = File.ReadAllBytes(path.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(path).LocalPath : path);
            }
            catch (Exception e)
            {
                fail(e);
                return;
            }
            done(data);
        }

        static void AddCatalog(AsyncOp<IResourceLocator> op, string json, string catalogPath)
        {
            try
            {
                var catalog = JsonConvert.DeserializeObject<CatalogData>(json);
                var locator = new ResourceLocationMap(catalog.locatorId ?? catalogPath);
                var made = new List<IResourceLocation>();
                foreach (var entry in catalog.locations)
                {
                    var type = FindType(entry.resourceType);
                    var location = new ResourceLocationBase(entry.primaryKey, Beside(catalogPath, entry.internalId),
                        entry.providerId ?? "UnityEngine.ResourceManagement.ResourceProviders.BundledAssetProvider", type);
                    made.Add(location);
                    locator.Add(entry.primaryKey, location);
                    foreach (var key in entry.keys ?? new List<string>())
                        locator.Add(key, location);
                }
                foreach (var data in made.Where(l => typeof(ScriptableObject).IsAssignableFrom(l.ResourceType)))
                    builds[data] = made.FirstOrDefault(l => l.ResourceType == typeof(GameObject));
                locators.RemoveAll(l => l.LocatorId == locator.LocatorId);
                locators.Add(locator);
                op.Complete(locator);
            }
            catch (Exception e)
            {
                op.Fail(e);
            }
        }

        // A relative internalId names a file of the build, beside the catalog (a build's files are served with it).
        static string Beside(string catalogPath, string id)
        {
            if (string.IsNullOrEmpty(id) || Uri.TryCreate(id, UriKind.Absolute, out _))
                return id;
            return Uri.TryCreate(catalogPath, UriKind.Absolute, out var catalog) ? new Uri(catalog, id).AbsoluteUri
                : Path.Combine(Path.GetDirectoryName(Path.GetFullPath(catalogPath)), id);
        }

        static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name))
                return typeof(Object);
            var type = Type.GetType(name) ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
            if (type == null)
                throw new Exception("Unknown resource type in catalog: " + name);
            return type;
        }

        // Finds the locations of the keys in every loaded catalog; an empty list when none match.
        public static AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocationsAsync(IEnumerable keys, MergeMode mode, Type type = null)
        {
            List<IResourceLocation> result = null;
            foreach (var key in keys)
            {
                var found = new List<IResourceLocation>();
                foreach (var locator in locators)
                {
                    if (locator.Locate(key, type, out var locations))
                        found.AddRange(locations);
                }
                if (mode == MergeMode.Intersection)
                {
                    result = result == null ? found.Distinct().ToList() : result.Intersect(found).ToList();
                    continue;
                }
                result = result ?? new List<IResourceLocation>();
                result.AddRange(found.Where(l => !result.Contains(l)).Distinct());
                if (mode == MergeMode.UseFirst && found.Count > 0)
                    break;
            }
            var op = new AsyncOp<IList<IResourceLocation>>();
            op.Complete(result ?? new List<IResourceLocation>());
            return new AsyncOperationHandle<IList<IResourceLocation>>(op);
        }

        // Host-side (not Addressables API): builds a prefab from the text of its bundle, kept out of the scenes; the start
        // sets it. Without it a prefab loads as an empty object.
        public static Func<string, GameObject> PrefabBuilder { get; set; }

        // One asset per location, loaded once: a GameObject is the prefab its bundle (the file internalId names) describes
        // (see PrefabBuilder), named after the primary key; a Texture2D is the image in that file; a ScriptableObject is a
        // new instance of the location's type holding the data in that file (see Populate), a fresh one without a file.
        // Other types fail.
        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(IResourceLocation location)
        {
            var op = new AsyncOp<TObject>();
            var type = typeof(TObject).IsAssignableFrom(location.ResourceType) ? location.ResourceType : typeof(TObject);
            if (loaded.TryGetValue(location, out var asset) && asset != null)
                op.Complete((TObject)(object)asset);
            else if (type == typeof(GameObject) || type == typeof(Texture2D))
                Fetch(location.InternalId, data =>
                {
                    try
                    {
                        Loaded(op, location, type == typeof(Texture2D) ? Texture(data) : Prefab(data));
                    }
                    catch (Exception e)
                    {
                        op.Fail(e);
                    }
                }, op.Fail);
            else if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract && !string.IsNullOrEmpty(location.InternalId))
                Fetch(location.InternalId, data => Populate(op, location, ScriptableObject.CreateInstance(type), System.Text.Encoding.UTF8.GetString(data)), op.Fail);
            else if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
                Loaded(op, location, ScriptableObject.CreateInstance(type));
            else
                op.Fail(new Exception("Unable to load asset of type " + typeof(TObject) + " from location " + location.InternalId));
            return new AsyncOperationHandle<TObject>(op);
        }

        static void Loaded<TObject>(AsyncOp<TObject> op, IResourceLocation location, Object asset)
        {
            asset.name = location.PrimaryKey;
            loaded[location] = asset;
            op.Complete((TObject)(object)asset);
        }

        // A ScriptableObject's data: its serialized fields as JSON (as JsonUtility reads them), where a reference names a
        // part of its build's prefab (the catalog's GameObject, loaded first): an object by its path from the root (as the
        // bundle writes it) or its component of the member's type; a material by its name on a renderer of the prefab.
        static void Populate<TObject>(AsyncOp<TObject> op, IResourceLocation location, ScriptableObject so, string json)
        {
            void Read(GameObject prefab)
            {
                try
                {
                    JsonUtility.FromJsonOverwrite(json, so, (name, type) => Part(prefab, name, type));
                    Loaded(op, location, so);
                }
                catch (Exception e)
                {
                    op.Fail(e);
                }
            }
            if (!builds.TryGetValue(location, out var build) || build == null)
            {
                Read(null);
                return;
            }
            var prefabLoad = LoadAssetAsync<GameObject>(build);
            prefabLoad.Task.GetAwaiter().OnCompleted(() => Read(prefabLoad.Result));
        }

        static Object Part(GameObject prefab, string name, Type type)
        {
            if (prefab == null)
                return null;
            if (type == typeof(Material))
                return prefab.GetComponentsInChildren<Renderer>(true).SelectMany(r => r.sharedMaterials).FirstOrDefault(m => m != null && m.name == name);
            var at = name.IndexOf('/');
            var part = at < 0 ? prefab.transform : prefab.transform.Find(name.Substring(at + 1));
            return part == null ? null : type == typeof(GameObject) ? part.gameObject : (Object)part.GetComponent(type);
        }

        static Texture2D Texture(byte[] data)
        {
            var texture = new Texture2D(2, 2);
            texture.LoadImage(data);
            return texture;
        }

        static GameObject Prefab(byte[] data)
        {
            if (PrefabBuilder != null)
                return PrefabBuilder(System.Text.Encoding.UTF8.GetString(data));
            var prefab = new GameObject();
            Object.DontDestroyOnLoad(prefab);
            return prefab;
        }

        class CatalogData
        {
            public string locatorId;
            public List<LocationData> locations = new List<LocationData>();
        }

        class LocationData
        {
            public string primaryKey;
            public string internalId;
            public string resourceType;
            public string providerId;
            public List<string> keys;
        }
    }
}

namespace UnityEngine.AddressableAssets.ResourceLocators
{
    public interface IResourceLocator
    {
        string LocatorId { get; }
        IEnumerable<object> Keys { get; }
        bool Locate(object key, Type type, out IList<IResourceLocation> locations);
    }

    public class ResourceLocationMap : IResourceLocator
    {
        readonly Dictionary<object, IList<IResourceLocation>> locations = new Dictionary<object, IList<IResourceLocation>>();

        public ResourceLocationMap(string id)
        {
            LocatorId = id;
        }

        public string LocatorId { get; }
        public IEnumerable<object> Keys => locations.Keys;

        public void Add(object key, IResourceLocation location)
        {
            if (!locations.TryGetValue(key, out var list))
                locations[key] = list = new List<IResourceLocation>();
            list.Add(location);
        }

        // Locations under the key whose resource type is the given type or derives from it (any type when null).
        public bool Locate(object key, Type type, out IList<IResourceLocation> locations)
        {
            locations = null;
            if (!this.locations.TryGetValue(key, out var all))
                return false;
            var matching = all.Where(l => type == null || type.IsAssignableFrom(l.ResourceType)).ToList();
            if (matching.Count == 0)
                return false;
            locations = matching;
            return true;
        }
    }
}

namespace UnityEngine.ResourceManagement
{
    public class ResourceManager
    {
        public Action<UnityWebRequest> WebRequestOverride { get; set; }
    }
}

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    public interface IResourceLocation
    {
        string InternalId { get; }
        string ProviderId { get; }
        string PrimaryKey { get; }
        Type ResourceType { get; }
    }

    public class ResourceLocationBase : IResourceLocation
    {
        public ResourceLocationBase(string name, string id, string providerId, Type t)
        {
            PrimaryKey = name;
            InternalId = id;
            ProviderId = providerId;
            ResourceType = t;
        }

        public string InternalId { get; }
        public string ProviderId { get; }
        public string PrimaryKey { get; }
        public Type ResourceType { get; }

        public override string ToString()
        {
            return InternalId;
        }
    }
}
