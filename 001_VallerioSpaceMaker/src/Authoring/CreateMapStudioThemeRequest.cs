/*
 * Request body for creating a theme project, keyed either by place and spot ids or by a single
 * space id. Each constructor fills its own form and sets the other form's fields to null.
 */
using Newtonsoft.Json;

namespace Vallerio.SpaceMaker.Authoring
{
    public class CreateMapStudioThemeRequest
    {
        [JsonProperty("projectName")]
        public string projectName;
        [JsonProperty("nickname")]
        public string nickname;
        [JsonProperty("placeId")]
        public string placeId;
        [JsonProperty("spotId")]
        public string spotId;
        [JsonProperty("spaceId")]
        public string spaceId;

        /// <summary>
        /// Place-and-spot form: spaceId is left null.
        /// </summary>
        public CreateMapStudioThemeRequest(string projectName, string nickname, string placeId, string spotId)
        {
            this.projectName = projectName;
            this.nickname = nickname;
            this.placeId = placeId;
            this.spotId = spotId;
            this.spaceId = null;
        }

        /// <summary>
        /// Space-id form: placeId and spotId are left null.
        /// </summary>
        public CreateMapStudioThemeRequest(string projectName, string nickname, string spaceId)
        {
            this.projectName = projectName;
            this.nickname = nickname;
            this.placeId = null;
            this.spotId = null;
            this.spaceId = spaceId;
        }
    }
}
