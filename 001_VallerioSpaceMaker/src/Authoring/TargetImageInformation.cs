/*
 * JSON-mapped description of a target image resource with its URLs, real-world width and learn
 * quality. itemName has no JsonProperty attribute, so Json.NET maps it under its own name.
 */
using System;
using Newtonsoft.Json;

namespace Vallerio.SpaceMaker.Authoring
{
    [Serializable]
    public class TargetImageInformation
    {
        [JsonProperty("type")] public string type;
        [JsonProperty("rscName")] public string rscName;
        [JsonProperty("rscURL")] public string rscURL;
        [JsonProperty("rsc2dmapURL")] public string rsc2dmapURL;
        [JsonProperty("rscThmURL")] public string rscThmURL;
        [JsonProperty("realWidth")] public float realWidth;
        [JsonProperty("realWidthUnit")] public string realWidthUnit;
        [JsonProperty("learnQuality")] public float learnQuality;

        public string itemName;
    }
}
