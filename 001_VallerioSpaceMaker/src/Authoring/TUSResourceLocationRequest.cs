using Newtonsoft.Json;

namespace Vallerio.SpaceMaker.Authoring
{
    /// <summary>
    /// Request body pairing an asset id, held as text, with the file's name and length. It is
    /// serialized as assetId plus a nested resource object.
    /// </summary>
    public class TUSResourceLocationRequest
    {
        [JsonProperty("assetId")]
        public string assetId;
        [JsonProperty("resource")]
        public TUSLocationResourceMeta resource;
        
        public TUSResourceLocationRequest(string assetId, TUSLocationResourceMeta resource)
        {
            this.assetId = assetId;
            this.resource = resource;
        }
    }

}
