/*
 * Sits between authoring code and two inspector-assigned helpers: ResourceManagerServiceHelper for
 * service calls and AddressableResourceDownloadHelper for Addressables loading. It holds a user
 * token and an app token, each exposed as "Bearer <token>" or an empty string, and chooses one per
 * call. Addressable containers, uploads and location loads use the app token, while themes and
 * space-plus creation use the user token; paired User/App methods differ only in that choice. It
 * also remembers the last space-plus id set or created, which UploadSpacePlusResource needs, so
 * that id must be set first. Metadata lists are regrouped by category, and downloads are written
 * to disk, with optional unique file names.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace Vallerio.SpaceMaker.Authoring
{
    public class AuthorResourceServiceManager : MonoBehaviour
    {
        [SerializeField]
        private ResourceManagerServiceHelper serviceHelper;

        [SerializeField]
        private AddressableResourceDownloadHelper addressableHelper;
        
        /// <summary>
        /// Prefixes the raw token, so "abc" becomes "Bearer abc". A null or empty token gives "",
        /// which the download methods test to fall back to the app token.
        /// </summary>
        private string bearerAccessUserToken {
            get
            {
                if (!string.IsNullOrEmpty(userToken))
                {
                    return "Bearer " + userToken;
                }
                return "";
            }
        }
        
        private string bearerAccessAppToken {
            get
            {
                if (!string.IsNullOrEmpty(appToken))
                {
                    return "Bearer " + appToken;
                }
                return "";
            }
        }

        /// <summary>
        /// Written by SetSpacePlusId and by both space-plus create methods; read only by
        /// UploadSpacePlusResource.
        /// </summary>
        private string spacePlusId;
        
        /// <summary>
        /// Raw tokens without the "Bearer " prefix; the properties above add it.
        /// </summary>
        private string userToken;
        private string appToken;

        public string BearerAccessUserToken => bearerAccessUserToken;
        public string BearerAccessAppToken => bearerAccessAppToken;

        public void AddUserToken(string token)
        {
            userToken = token;
        }

        public void AddAppToken(string token)
        {
            appToken = token;
        }

        public void SetSpacePlusId(string id)
        {
            spacePlusId = id;
        }
        
        #region AddressableAsset

        /// <summary>
        /// Returns the numeric id the service assigns to the new container, which the upload
        /// methods take as the asset id.
        /// </summary>
        public async UniTask<int> CreateAddressableContainer(string mainCategory, string subCategory, string assetName)
        {
            return await serviceHelper.CreateAddressableContainer(bearerAccessAppToken, mainCategory, subCategory, assetName);
        }

        /// <summary>
        /// Two-step TUS upload of a catalog file. It first asks for an upload location without a
        /// catalog uuid and takes the last path segment of the returned URI as the catalog's id. It
        /// then uploads the file there. Pass the returned id as catalogUuid to
        /// UploadAddressableResource to tie bundle files to this catalog.
        /// </summary>
        public async UniTask<string> UploadCatalogJSON(string addressableAssetId, string os, FileInfo fileInfo, Action<int> progress)
        {
            var tusUploadUri =
                await serviceHelper.CreateTUSResourceLocation(bearerAccessAppToken, addressableAssetId.ToString(), os, fileInfo, null);
        
            // 응답 URL에서 마지막 UUID만 추출
            var catalogJSONUuid = GetAssetResourceUUID(tusUploadUri.tusUploadUri);
        
            await serviceHelper.RequestTUSUpload(bearerAccessAppToken, tusUploadUri.tusUploadUri, fileInfo, progress: progress);

            return catalogJSONUuid;
        }

        /// <summary>
        /// Same two steps as the catalog upload, but the location request carries the catalog uuid
        /// and the integer asset id turned into text; nothing is returned.
        /// </summary>
        public async UniTask UploadAddressableResource(string catalogUuid, int adddressableAssetId, string os, FileInfo fileInfo,
            Action<int> progress)
        {
            var tusUploadUri =
                await serviceHelper.CreateTUSResourceLocation(bearerAccessAppToken, adddressableAssetId.ToString(), os, fileInfo, catalogUuid);

            await serviceHelper.RequestTUSUpload(bearerAccessAppToken, tusUploadUri.tusUploadUri, fileInfo, progress: progress);
        }

        public async UniTask<AddressableAssetMetaResponse> GetAddressableAsset(long assetId, string os)
        {
            return await serviceHelper.GetAddressableAssetMeta(bearerAccessAppToken, assetId, os);
        }

        public async UniTask<AddressableAssetMetaResponse> GetUserAddressableAsset(long assetId, string os)
        {
            return await serviceHelper.GetAddressableAssetMeta(bearerAccessUserToken, assetId, os);
        }

        /// <summary>
        /// Fetches every metadata record for the OS (both filters null) and groups them by main
        /// category, then by sub category.
        /// </summary>
        public async UniTask<Dictionary<string, Dictionary<string, List<AddressableAssetMetaResponse>>>> GetUserAddressableAssetMetaByMainCategory(string os)
        {
            var result = await serviceHelper.GetAddressableAssetMetas(bearerAccessUserToken, os, null, null);
            return PlatMapMainCategory(result);
        }

        public async UniTask<Dictionary<string, Dictionary<string, List<AddressableAssetMetaResponse>>>> GetAppAddressableAssetMetaByMainCategory(string os)
        {
            var result = await serviceHelper.GetAddressableAssetMetas(bearerAccessAppToken, os, null, null);
            return PlatMapMainCategory(result);
        }

        /// <summary>
        /// Groups by sub category only, so equal sub category names under different main categories
        /// end up in one list.
        /// </summary>
        public async UniTask<Dictionary<string, List<AddressableAssetMetaResponse>>> GetUserAddressableAssetMetaByCategory(string os)
        {
            var result = await serviceHelper.GetAddressableAssetMetas(bearerAccessUserToken, os, null, null);
            return PlatMapCategory(result);
        }

        public async UniTask<Dictionary<string, List<AddressableAssetMetaResponse>>> GetAppAddressableAssetMetaByCategory(string os)
        {
            var result = await serviceHelper.GetAddressableAssetMetas(bearerAccessAppToken, os, null, null);
            return PlatMapCategory(result);
        }

        public async UniTask<string> UpdateMapStudioTheme(string projectId, string themeName, string themeDescription, string themeThumbnailUri, string nickname)
        {
            return await serviceHelper.UpdateMapStudioTheme(bearerAccessUserToken, projectId, themeName, themeDescription, themeThumbnailUri, nickname);
        }

        /// <summary>
        /// Creates a theme upload location with the user token, uploads the file to it, and returns
        /// the location response so the caller has its URI.
        /// </summary>
        public async UniTask<TUSUploadResponse> UploadMapStudioTheme(string projectId, FileInfo fileInfo, Action<int> progress)
        {
            var tusUploadResponse = await serviceHelper.CreateMapStudioThemeTUSLocation(bearerAccessUserToken, projectId, fileInfo);

            await serviceHelper.RequestTUSUpload(bearerAccessUserToken, tusUploadResponse.tusUploadUri, fileInfo, progress);

            return tusUploadResponse;
        }

        /// <summary>
        /// The new id becomes the current space-plus id used by UploadSpacePlusResource.
        /// </summary>
        public async UniTask<string> CreateSpacePlusBySpaceId(string projectName, string nickname, string spaceId)
        {
            var id = await serviceHelper.CreateSpacePlusBySpaceId(bearerAccessUserToken, projectName, nickname, spaceId);
            SetSpacePlusId(id);

            return id;
        }

        public async UniTask<List<SpacePlusResponse>> GetUserSpacePlusBySpaceId(string spaceId)
        {
            return await serviceHelper.GetSpacePlusBySpaceId(bearerAccessUserToken, spaceId);
        }

        public async UniTask<List<SpacePlusResponse>> GetAppSpacePlusBySpaceId(string spaceId)
        {
            return await serviceHelper.GetSpacePlusBySpaceId(bearerAccessAppToken, spaceId);
        }

        public async UniTask<List<SpacePlusResponse>> GetAppSpacePlusByProjectId(string projectId)
        {
            return await serviceHelper.GetSpacePlusByProjectId(bearerAccessAppToken, projectId, false);
        }

        /// <summary>
        /// Without a current space-plus id this returns null and sends no request.
        /// </summary>
        public async UniTask<TUSUploadResponse> UploadSpacePlusResource(FileInfo fileInfo, Action<int> progress)
        {
            if (string.IsNullOrEmpty(spacePlusId))
            {
                return null;
            }
            
            var tusUploadResponse = await serviceHelper.CreateThemeResoruceTUSLocation(bearerAccessUserToken, spacePlusId, fileInfo);

            await serviceHelper.RequestTUSUpload(bearerAccessUserToken, tusUploadResponse.tusUploadUri, fileInfo, progress);

            return tusUploadResponse;
        }

        /// <summary>
        /// Captures everything after the last slash, so ".../files/ab12" gives "ab12". A path
        /// ending in "/" has no match and gives null.
        /// </summary>
        private string GetAssetResourceUUID(string resourceStoragePath)
        {
            var regex = Regex.Match(resourceStoragePath, @"/([^/]+)$"); //끝에 있는 UUID 값 필터
            if (regex.Success)
            {
                return regex.Groups[1].Value;
            }

            return null;
        }

        /// <summary>
        /// Two-level grouping that keeps input order inside each list. For example, records (A,x),
        /// (A,y) and (B,x) become {A:{x:[1], y:[1]}, B:{x:[1]}}. A null category throws, because
        /// Dictionary keys cannot be null.
        /// </summary>
        private Dictionary<string, Dictionary<string, List<AddressableAssetMetaResponse>>> PlatMapMainCategory(
            List<AddressableAssetMetaResponse> metaResponse)
        {
            var map = new Dictionary<string, Dictionary<string, List<AddressableAssetMetaResponse>>>();
            foreach (var meta in metaResponse)
            {
                var mainCategory = meta.mainCategory;
                var subCategory = meta.subCategory;

                if (!map.ContainsKey(mainCategory))
                {
                    map.Add(mainCategory, null);
                }

                // The entry added just above holds null, so this creates the inner dictionary the
                // first time a main category is seen.
                map[mainCategory] ??= new Dictionary<string, List<AddressableAssetMetaResponse>>();

                if (!map[mainCategory].ContainsKey(subCategory))
                {
                    map[mainCategory].Add(subCategory, new List<AddressableAssetMetaResponse>());
                }

                map[mainCategory][subCategory].Add(meta);
            }

            return map;
        }

        /// <summary>
        /// One-level grouping by sub category, e.g. (A,x), (B,x), (A,y) gives {x:[2], y:[1]}, in
        /// input order.
        /// </summary>
        private Dictionary<string, List<AddressableAssetMetaResponse>> PlatMapCategory(List<AddressableAssetMetaResponse> metaResponse)
        {
            var map = new Dictionary<string, List<AddressableAssetMetaResponse>>();
            foreach (var meta in metaResponse)
            {
                var subCategory = meta.subCategory;

                if (!map.ContainsKey(subCategory))
                {
                    map.Add(subCategory, new List<AddressableAssetMetaResponse>());
                }

                map[subCategory].Add(meta);
            }

            return map;
        }

        #endregion AddressableAsset

        #region ResourceManager
        
        /// <summary>
        /// Downloads with the user bearer string, or the app one when the user token is empty, and
        /// returns the body as text. The local named uri holds that bearer string.
        /// </summary>
        public async UniTask<string> GetUserXMLData(string url)
        {
            var uri = string.IsNullOrEmpty(bearerAccessUserToken) ? bearerAccessAppToken : bearerAccessUserToken;
            var asyncOperation = await serviceHelper.DownloadResource(uri, url);
            return asyncOperation.text;
        }

        /// <summary>
        /// Downloads with the same token fallback and writes the raw bytes under loadDirectoryPath.
        /// Any directory part in fileName is dropped, so "a/b/c.png" is saved as "c.png". An
        /// existing file is overwritten unless isUnique is set.
        /// </summary>
        public async UniTask<string> DownloadAndSavedResource(string resourceURI, string fileName, string loadDirectoryPath, bool isUnique = false)
        {
            var uri = string.IsNullOrEmpty(bearerAccessUserToken) ? bearerAccessAppToken : bearerAccessUserToken;
            var asyncOperation = await serviceHelper.DownloadResource(uri, resourceURI);

            var filePath = Path.Combine(loadDirectoryPath, System.IO.Path.GetFileName(fileName));
            var uniqueFilePath = isUnique ? GetUniqueFilePath(filePath) : filePath;

            // 파일 저장
            System.IO.File.WriteAllBytes(uniqueFilePath, asyncOperation.data);
            return uniqueFilePath;
        }

        /// <summary>
        /// Appends " (n)" to the original name, counting up from 1 until the name is free. With
        /// "map.xml" and "map (1).xml" present, the result is "map (2).xml". Each try is built from
        /// the original name, so suffixes never stack.
        /// </summary>
        private string GetUniqueFilePath(string filePath)
        {
            var newFilePath = filePath;

            int count = 1;
            while (File.Exists(newFilePath))
            {
                var directory = Path.GetDirectoryName(filePath);
                var fileName = Path.GetFileNameWithoutExtension(filePath);
                var extension = Path.GetExtension(filePath);

                var newFileName = $"{fileName} ({count}){extension}";
                newFilePath = Path.Combine(directory, newFileName);
                count++;
            }

            return newFilePath;
        }
        #endregion ResourceManager

        #region AddressableHelper

        /// <summary>
        /// Asks the service for a resource's public type and URI using the app token.
        /// </summary>
        public async UniTask<ResourceDownloadInfo> GetAppResourceDownloadInfo(string uri)
        {
            return await serviceHelper.GetResourcePublicInfo(bearerAccessAppToken, uri);
        }

        public async UniTask<ResourceDownloadInfo> GetUserResourceDownloadInfo(string uri)
        {
            return await serviceHelper.GetResourcePublicInfo(bearerAccessUserToken, uri);
        }

        /// <summary>
        /// Resolves the resource to its catalog URI with the app token and hands the app bearer
        /// string to the addressable helper so its requests carry the token header. It then loads
        /// locations filtered to T. SetToken must come before the helper call, since the header is
        /// read when each request is made.
        /// </summary>
        public async UniTask<IList<IResourceLocation>> LoadAddressableLocations<T>(string uri) where T : UnityEngine.Object
        {
            var info = await serviceHelper.GetResourcePublicInfo(bearerAccessAppToken, uri);
            addressableHelper.SetToken(bearerAccessAppToken);
            return await addressableHelper.LoadAddressableLocations<T>(info.uri);   
        }
        public async UniTask<IList<IResourceLocation>> LoadAddressableLocations(string uri)
        {
            var info = await serviceHelper.GetResourcePublicInfo(bearerAccessAppToken, uri);
            addressableHelper.SetToken(bearerAccessAppToken);
            return await addressableHelper.LoadAddressableLocations(info.uri);   
        }

        /// <summary>
        /// The token is set again before loading because bundle requests read it at send time.
        /// </summary>
        public async UniTask<T> LoadAddressableAsset<T>(IResourceLocation location, Action<float> progressAssetLoad) where T : UnityEngine.Object
        {
            addressableHelper.SetToken(bearerAccessAppToken);
            return await addressableHelper.LoadAddressableAsset<T>(location, progressAssetLoad);
        }

        #endregion
        
        #region SpacePlus

        /// <summary>
        /// Creates a space-plus from place and spot ids with the user token and makes the new id
        /// current.
        /// </summary>
        public async UniTask<string> CreateSpacePlus(string projectName, string nickname, string placeId, string spotId)
        {
            var id = await serviceHelper.CreateSpacePlus(bearerAccessUserToken, projectName, nickname, placeId, spotId);
            SetSpacePlusId(id);

            return id;
        }

        public async UniTask<List<SpacePlusResponse>> GetUserSpacePlus(string placeId, string spotId)
        {
            return await serviceHelper.GetSpacePlus(bearerAccessUserToken, placeId, spotId);
        }

        public async UniTask<List<SpacePlusResponse>> GetAppSpacePlus(string placeId, string spotId)
        {
            return await serviceHelper.GetSpacePlus(bearerAccessAppToken, placeId, spotId);
        }

        #endregion
    }
}
