/*
 * Request body for creating an addressable container, written under the keys mainCategory,
 * subCategory and name. The constructor sets all three fields.
 */
using Newtonsoft.Json;

namespace Vallerio.SpaceMaker.Authoring
{
    public class CreateAddressableContainerRequest
    {
        [JsonProperty("mainCategory")]
        public string mainCategory;
        [JsonProperty("subCategory")]
        public string subCategory;
        [JsonProperty("name")]
        public string name;

        public CreateAddressableContainerRequest(string mainCategory, string subCategory, string name)
        {
            this.mainCategory = mainCategory;
            this.subCategory = subCategory;
            this.name = name;
        }
    }
}
