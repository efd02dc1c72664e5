/*
 * Holds the data passed into tus uploads and theme updates: the token, storage path and file to
 * upload, the pair of URIs the server returns for an upload location, and the JSON body of a theme
 * update. Request and parameter fields are set once in constructors, while the response type's
 * public fields are filled by Json.NET through their JsonProperty names.
 */
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Retrofit;
using Retrofit.Parameters;
using System.IO;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;

namespace Vallerio.SpaceMaker.Authoring
{
    /// <summary>
    /// Bundles the arguments that RequestTUSUpload hands to the tus client's ResumeAsync.
    /// </summary>
    public class TUSResourceParameter
    {
        public readonly string token;
        public readonly string storagePath;
        public readonly FileInfo fileInfo;

        public TUSResourceParameter(string token, string storagePath, FileInfo fileInfo)
        {
            this.token = token;
            this.storagePath = storagePath;
            this.fileInfo = fileInfo;
        }
    }

    public class TUSUploadResponse
    {
        [JsonProperty("tusUploadUri")]
        public string tusUploadUri;

        [JsonProperty("resourceUri")]
        public string resourceUri;
    }

    public class UpdateMapStudioThemeRequest
    {
        [JsonProperty("themeName")]
        public string themeName;

        [JsonProperty("themeDescription")]
        public string themeDescription;

        [JsonProperty("themeThumbnailUri")]
        public string themeThumbnailUri;

        [JsonProperty("nickname")]
        public string nickname;

        public UpdateMapStudioThemeRequest(string themeName, string themeDescription, string themeThumbnailUri, string nickname)
        {
            this.themeName = themeName;
            this.themeDescription = themeDescription;
            this.themeThumbnailUri = themeThumbnailUri;
            this.nickname = nickname;
        }
    }
}
