/*
 * JSON shapes for an addressable asset's metadata from the service. Each asset record has an id,
 * main and sub category, name and creation time as text, and a list of per-OS resources. Each
 * resource gives a catalog URI, a hash URI and its bundle URIs.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Vallerio.SpaceMaker.Authoring
{
    public class AddressableAssetMetaResponse
    {
        [JsonProperty("id")]
        public int id;
        [JsonProperty("mainCategory")]
        public string mainCategory;
        [JsonProperty("subCategory")]
        public string subCategory;
        [JsonProperty("name")]
        public string name;
        [JsonProperty("createdAt")]
        public string createdAt;
        [JsonProperty("resources")]
        public List<AddressableAssetResource> resources;
    }

    public class AddressableAssetResource
    {
        [JsonProperty("os")]
        public string os;
        [JsonProperty("catalogUri")]
        public string catalogUri;
        [JsonProperty("hashUri")]
        public string hashUri;
        [JsonProperty("bundleUris")]
        public List<string> bundleUris;
    }
}
