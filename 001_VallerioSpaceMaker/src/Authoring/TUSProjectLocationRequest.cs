using Newtonsoft.Json;

namespace Vallerio.SpaceMaker.Authoring
{
    /// <summary>
    /// Request body pairing a project id with the file's name and length. It is serialized as
    /// projectId plus a nested resource object.
    /// </summary>
    public class TUSProjectLocationRequest
    {
        [JsonProperty("projectId")]
        public string projectId;
        [JsonProperty("resource")]
        public TUSLocationResourceMeta resource;

        public TUSProjectLocationRequest(string projectId, TUSLocationResourceMeta resource)
        {
            this.projectId = projectId;
            this.resource = resource;
        }
    }
}
