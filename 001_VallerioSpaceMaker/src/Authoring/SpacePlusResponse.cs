/*
 * JSON shapes for space-plus project listings. Each project carries its project, space, place and
 * spot ids, theme name, description and thumbnail URI, and the publisher and publish time as text.
 * It also has a hidden flag and a list of theme resource records. Each resource record describes
 * one uploaded file: its uuid, data URL, original name, extension, parent reference, file id and
 * creation and update times.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Vallerio.SpaceMaker.Authoring
{
    public class SpacePlusResponse
    {
        [JsonProperty("projectId")]
        public string projectId;
        [JsonProperty("projectName")]
        public string projectName;
        [JsonProperty("spaceId")]
        public string spaceId;
        [JsonProperty("placeId")]
        public string placeId;
        [JsonProperty("spotId")]
        public string spotId;
        [JsonProperty("themeName")]
        public string themeName;
        [JsonProperty("themeDescription")]
        public string themeDescription;
        [JsonProperty("themeThumbnailUri")]
        public string themeThumbnailUri;
        [JsonProperty("publisher")]
        public string publisher;
        [JsonProperty("publishedAt")]
        public string publishedAt;
        /// <summary>
        /// When the key is absent, Newtonsoft leaves this at its default of false.
        /// </summary>
        [JsonProperty("hidden")]
        public bool hidden;
        [JsonProperty("resources")]
        public List<MapStudioThemeResource> resources;
    }

    public class MapStudioThemeResource
    {
        [JsonProperty("uuid")]
        public string uuid;
        /// <summary>
        /// The JSON key is "dataUrl", but code reads the field as dataurl.
        /// </summary>
        [JsonProperty("dataUrl")]
        public string dataurl;
        [JsonProperty("originalFileName")]
        public string originalFileName;
        [JsonProperty("fileExtension")]
        public string fileExtension;
        [JsonProperty("description")]
        public string description;
        [JsonProperty("parents")]
        public string parents;
        [JsonProperty("assetResourceFileId")]
        public string assetResourceFileId;
        [JsonProperty("createdAt")]
        public string createdAt;
        [JsonProperty("updatedAt")]
        public string updatedAt;
    }
}
