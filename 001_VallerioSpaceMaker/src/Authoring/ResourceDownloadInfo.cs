/*
 * Service reply giving a resource's type and URI; the URI is loaded as an Addressables catalog.
 */
using Newtonsoft.Json;

namespace Vallerio.SpaceMaker.Authoring
{
    public class ResourceDownloadInfo
    {
        [JsonProperty("type")]
        public string type;
        [JsonProperty("uri")]
        public string uri;
    }
}
