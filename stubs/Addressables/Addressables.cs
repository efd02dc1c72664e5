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

        // Called with every web request Addressables makes (here: remote catalogs), before it is sent.
        public static Action<UnityWebRequest> WebRequestOverride
        {
            get => resourceManager.WebRequestOverride;
            set => resourceManager.WebRequestOverride = value;
        }

        // Reads a catalog from a local path, a file:// URL or an http(s) URL, and adds its locator to those searched.
        public static AsyncOperationHandle<IResourceLocator> LoadContentCatalogAsync(string catalogPath, string providerSuffix = null)
        {
            var op = new AsyncOp<IResourceLocator>();
            if (catalogPath.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || catalogPath.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                var request = UnityWebRequest.Get(catalogPath);
                WebRequestOverride?.Invoke(request);
                request.SendWebRequest().completed += _ =>
                {
                    if (request.result != UnityWebRequest.Result.Success)
                        op.Fail(new Exception("Unable to load content catalog " + catalogPath + ": " + request.error));
                    else
                        AddCatalog(op, request.downloadHandler.text, catalogPath);
                    request.Dispose();
                };
            }
            else
            {
                string text = null;
                try
                {
                    var path = catalogPath.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(catalogPath).LocalPath : catalogPath;
                    text = File.ReadAllText(path);
                }
                catch (Exception e)
                {
                    op.Fail(e);
                }
                if (text != null)
                    AddCatalog(op, text, catalogPath);
            }
            return new AsyncOperationHandle<IResourceLocator>(op);
        }

        static void AddCatalog(AsyncOp<IResourceLocator> op, string json, string catalogPath)
        {
            try
            {
                var catalog = JsonConvert.DeserializeObject<CatalogData>(json);
                var locator = new ResourceLocationMap(catalog.locatorId ?? catalogPath);
                foreach (var entry in catalog.locations)
                {
                    var type = FindType(entry.resourceType);
                    var location = new ResourceLocationBase(entry.primaryKey, entry.internalId,
                        entry.providerId ?? "UnityEngine.ResourceManagement.ResourceProviders.BundledAssetProvider", type);
                    locator.Add(entry.primaryKey, location);
                    foreach (var key in entry.keys ?? new List<string>())
                        locator.Add(key, location);
                }
                locators.RemoveAll(l => l.LocatorId == locator.LocatorId);
                locators.Add(locator);
                op.Complete(locator);
            }
            catch (Exception e)
            {
                op.Fail(e);
            }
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

        // Plain load, one asset per location: a GameObject is an empty object named after the primary key, kept out of
        // scene unloads; a ScriptableObject is a fresh instance of the location's type. Other types fail.
        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(IResourceLocation location)
        {
            var op = new AsyncOp<TObject>();
            try
            {
                if (!loaded.TryGetValue(location, out var asset) || asset == null)
                {
                    var type = typeof(TObject).IsAssignableFrom(location.ResourceType) ? location.ResourceType : typeof(TObject);
                    if (type == typeof(GameObject))
                    {
                        asset = new GameObject(location.PrimaryKey);
                        Object.DontDestroyOnLoad(asset);
                    }
                    else if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
                    {
                        asset = ScriptableObject.CreateInstance(type);
                        asset.name = location.PrimaryKey;
                    }
                    else
                    {
                        throw new Exception("Unable to load asset of type " + typeof(TObject) + " from location " + location.InternalId);
                    }
                    loaded[location] = asset;
                }
                op.Complete((TObject)(object)asset);
            }
            catch (Exception e)
            {
                op.Fail(e);
            }
            return new AsyncOperationHandle<TObject>(op);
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
