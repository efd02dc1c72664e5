/*
 * Turns the resource API interface into callable network requests and wraps them in awaitable
 * helpers for Unity scenes. ResourceManagerService implements each interface method by packing its
 * MethodInfo and arguments into a NetworkInvocation and handing it to the Retrofit adapter, then
 * reading the return observable back. ResourceManagerServiceHelper, a MonoBehaviour, builds the
 * adapter and service in Awake and releases the adapter in OnDestroy, so its request methods
 * depend on Awake having run first. Its methods build request bodies from plain arguments, move
 * results back to the main thread and turn them into UniTasks; two methods skip the adapter and
 * use UnityWebRequest directly.
 */
using Cysharp.Threading.Tasks;
using Vallerio.SpaceMaker.Authoring;
using Newtonsoft.Json;
using Retrofit;
using Retrofit.Methods;
using Retrofit.Parameters;
using System;
using System.Collections.Generic;
using System.IO;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;

namespace Vallerio.SpaceMaker.Authoring
{
    /// <summary>
    /// Every method follows the same three steps, so a new endpoint is added to IResourceManaging
    /// with its attributes and mirrored here, passing arguments in the same order as the
    /// parameters.
    /// </summary>
    public class ResourceManagerService : IResourceManaging
    {
        private readonly RetrofitAdapter adapter;

        public ResourceManagerService(RetrofitAdapter adapter)
        {
            this.adapter = adapter;

            // Network Proxy
            adapter.Binding<IResourceManaging>(this);
        }
        public IObservable<int> CreateAddressableContainer(string appToken, CreateAddressableContainerRequest request)
        {
            // GetCurrentMethod yields this implementing method; after Intercept returns, the
            // result is read from invocation.ReturnValue, and the as cast gives null if it is
            // missing or of another type.
            var invocation = new NetworkInvocation(System.Reflection.MethodInfo.GetCurrentMethod() as System.Reflection.MethodInfo, appToken, request);
            adapter.Intercept(invocation);
            return invocation.ReturnValue as IObservable<int>;
        }

        public IObservable<TUSUploadResponse> CreateAddressableResourceLocation(string appToken, string os, string catalogUuid, TUSResourceLocationRequest request)
        {
            var invocation = new NetworkInvocation(System.Reflection.MethodInfo.GetCurrentMethod() as System.Reflection.MethodInfo, appToken, os, catalogUuid, request);
            adapter.Intercept(invocation);
            return invocation.ReturnValue as IObservable<TUSUploadResponse>;
        }

        public IObservable<string> UpdateMapStudioTheme(string userToken, string projectId, UpdateMapStudioThemeRequest request)
        {
            var invocation = new NetworkInvocation(System.Reflection.MethodInfo.GetCurrentMethod() as System.Reflection.MethodInfo, userToken, projectId, request);
            adapter.Intercept(invocation);
            return invocation.ReturnValue as IObservable<string>;
        }

        public IObservable<TUSUploadResponse> CreateMapStudioThemeTUSLocation(string userToken, TUSProjectLocationRequest request)
        {
            var invocation = new NetworkInvocation(System.Reflection.MethodInfo.GetCurrentMethod() as System.Reflection.MethodInfo, userToken, request);
            adapter.Intercept(invocation);
            return invocation.ReturnValue as IObservable<TUSUploadResponse>;
        }

        public IObservable<TUSUploadResponse> CreateThemeResoruceTUSLocation(string userToken, TUSProjectLocationRequest request)
        {
            var invocation = new NetworkInvocation(System.Reflection.MethodInfo.GetCurrentMethod() as System.Reflection.MethodInfo, userToken, request);
            adapter.Intercept(invocation);
            return invocation.ReturnValue as IObservable<TUSUploadResponse>;
        }

        /// <summary>
        /// Arguments follow this method's order (token, mainCategory, subCategory, os), not the
        /// helper's order, which puts os second.
        /// </summary>
        public IObservable<List<AddressableAssetMetaResponse>> GetAddressableAssetMetas(string token, string mainCategory = null, string subCategory = null, string os = null)
        {
            var invocation = new NetworkInvocation(System.Reflection.MethodInfo.GetCurrentMethod() as System.Reflection.MethodInfo, token, mainCategory, subCategory, os);
            adapter.Intercept(invocation);
            return invocation.ReturnValue as IObservable<List<AddressableAssetMetaResponse>>;
        }

        public IObservable<AddressableAssetMetaResponse> GetAddressableAssetMeta(string token, long assetId, string os)
        {
            var invocation = new NetworkInvocation(System.Reflection.MethodInfo.GetCurrentMethod() as System.Reflection.MethodInfo, token, assetId, os);
            adapter.Intercept(invocation);
            return invocation.ReturnValue as IObservable<AddressableAssetMetaResponse>;
        }

        public IObservable<string> CreateSpacePlus(string userToken, CreateMapStudioThemeRequest request)
        {
            var invocation = new NetworkInvocation(System.Reflection.MethodInfo.GetCurrentMethod() as System.Reflection.MethodInfo, userToken, request);
            adapter.Intercept(invocation);
            return invocation.ReturnValue as IObservable<string>;
        }

        public IObservable<List<SpacePlusResponse>> GetSpacePlus(string token, string spaceId = null, string placeId = null, string spotId = null)
        {
            var invocation = new NetworkInvocation(System.Reflection.MethodInfo.GetCurrentMethod() as System.Reflection.MethodInfo, token, spaceId, placeId, spotId);
            adapter.Intercept(invocation);
            return invocation.ReturnValue as IObservable<List<SpacePlusResponse>>;
        }
        public IObservable<List<SpacePlusResponse>> GetSpacePlusByProjectId(string token, string projectId, bool mytheme = false)
        {
            var invocation = new NetworkInvocation(System.Reflection.MethodInfo.GetCurrentMethod() as System.Reflection.MethodInfo, token, projectId, mytheme);
            adapter.Intercept(invocation);
            return invocation.ReturnValue as IObservable<List<SpacePlusResponse>>;
        }
    }

    /// <summary>
    /// Scene component that owns one adapter and service instance and exposes each endpoint as an
    /// awaitable call taking plain arguments.
    /// </summary>
    public class ResourceManagerServiceHelper : MonoBehaviour
    {
        /// <summary>
        /// Must be assigned in the Inspector, since Awake and OnDestroy both call it directly.
        /// </summary>
        [SerializeField] private NetworkProviderSO networkProviderSO;
        
        private ResourceManagerService service;
        /// <summary>
        /// Created in Awake when null; used only by RequestTUSUpload.
        /// </summary>
        private TUSService.TUSServiceClient tusClient;
        
        #region Unity lifecycle
        void Awake()
        {
            if (tusClient == null)
            {
                tusClient = new TUSService.TUSServiceClient();
            }

            // The adapter is keyed by this component's hash code, the same key OnDestroy passes to
            // DestoryRetrofitAdapter, so each helper instance owns its own adapter.
            var retrofit = networkProviderSO.RetrofitAdapter<IResourceManaging>(APICategory.ResourceDomain, this.GetHashCode());
            service = new ResourceManagerService(retrofit);
        }

        private void OnDestroy()
        {
            // Releases the adapter created in Awake under the same hash-code key.
            networkProviderSO.DestoryRetrofitAdapter(this.GetHashCode());
        }
        #endregion

        /// <summary>
        /// Wraps token, storage path and file into a TUSResourceParameter and passes it to the tus
        /// client's ResumeAsync along with the int progress callback.
        /// </summary>
        public async UniTask RequestTUSUpload(string token, string storageFath, FileInfo fileInfo, Action<int> progress)
        {
            TUSResourceParameter resource = new TUSResourceParameter(token, storageFath, fileInfo);
            await tusClient.ResumeAsync(resource, progress);
        }

        public async UniTask<int> CreateAddressableContainer(string token, string mainCategory, string category, string name)
        {
            var request = new CreateAddressableContainerRequest(mainCategory, category, name);
            // ObserveOn(MainThreadIgnoreTimeScale) delivers the result on Unity's main thread
            // whatever Time.timeScale is, so callers can touch Unity objects after the await;
            // ToTask then makes the observable awaitable.
            return await service.CreateAddressableContainer(token, request).ObserveOn(Scheduler.MainThreadIgnoreTimeScale).ToTask();
        }
        
        /// <summary>
        /// Builds the upload metadata from the file's name and byte length, so fileInfo must point
        /// to an existing file; FileInfo.Length throws if it does not.
        /// </summary>
        public async UniTask<TUSUploadResponse> CreateTUSResourceLocation(string token, string assetId, string os, FileInfo fileInfo, string catalogUuid)
        {
            var tusResourceMeta = new TUSLocationResourceMeta(fileInfo.Name, fileInfo.Length);
            var request = new TUSResourceLocationRequest(assetId, tusResourceMeta);
            return await service.CreateAddressableResourceLocation(token, os, catalogUuid, request).ObserveOn(Scheduler.MainThreadIgnoreTimeScale).ToTask();
        }

        public async UniTask<string> UpdateMapStudioTheme(string token, string projectId, string themeName, string themeDescription, string themeThumbnailUri, string nickname)
        {
            var request = new UpdateMapStudioThemeRequest(themeName, themeDescription, themeThumbnailUri, nickname);
            return await service.UpdateMapStudioTheme(token, projectId, request).ObserveOn(Scheduler.MainThreadIgnoreTimeScale).ToTask();
        }

        /// <summary>
        /// Same metadata as CreateTUSResourceLocation, but scoped by project id instead of asset
        /// id, OS and catalog.
        /// </summary>
        public async UniTask<TUSUploadResponse> CreateMapStudioThemeTUSLocation(string token, string projectId, FileInfo fileInfo)
        {
            var tusResourceMeta = new TUSLocationResourceMeta(fileInfo.Name, fileInfo.Length);
            var request = new TUSProjectLocationRequest(projectId, tusResourceMeta);
            return await service.CreateMapStudioThemeTUSLocation(token, request).ObserveOn(Scheduler.MainThreadIgnoreTimeScale).ToTask();
        }

        /// <summary>
        /// Differs from CreateMapStudioThemeTUSLocation only in the endpoint it calls.
        /// </summary>
        public async UniTask<TUSUploadResponse> CreateThemeResoruceTUSLocation(string token, string projectId, FileInfo fileInfo)
        {
            var tusResourceMeta = new TUSLocationResourceMeta(fileInfo.Name, fileInfo.Length);
            var request = new TUSProjectLocationRequest(projectId, tusResourceMeta);
            return await service.CreateThemeResoruceTUSLocation(token, request).ObserveOn(Scheduler.MainThreadIgnoreTimeScale).ToTask();
        }


        public async UniTask<List<AddressableAssetMetaResponse>> GetAddressableAssetMetas(string token, string os, string mainCategory = null, string subCategory = null)
        {
            // Reorders the arguments so os moves from second place here to last place in the
            // service call.
            return await service.GetAddressableAssetMetas(token, mainCategory, subCategory, os).ObserveOn(Scheduler.MainThreadIgnoreTimeScale).ToTask();
        }

        public async UniTask<AddressableAssetMetaResponse> GetAddressableAssetMeta(string token, long assetId, string os)
        {
            return await service.GetAddressableAssetMeta(token, assetId, os);
        }

        /// <summary>
        /// Fetches JSON metadata with a plain GET, sending the token as the Authorization header,
        /// and deserializes the body into ResourceDownloadInfo.
        /// </summary>
        public async UniTask<ResourceDownloadInfo> GetResourcePublicInfo(string token, string resourcePath)
        {
            var www = UnityWebRequest.Get(resourcePath);
            www.SetRequestHeader("Authorization", token);

            var operation = www.SendWebRequest();

            await UniTask.WaitUntil(() => operation.isDone);

            if (www.result != UnityWebRequest.Result.Success)
            {
                throw new Exception(www.error);
            }

            return JsonConvert.DeserializeObject<ResourceDownloadInfo>(www.downloadHandler.text);
        }

        /// <summary>
        /// Unlike GetResourcePublicInfo, the token goes in a header named token, and the raw
        /// download handler is returned so the caller chooses how to read bytes or text.
        /// </summary>
        public async UniTask<DownloadHandler> DownloadResource(string token, string url)
        {
            var www = UnityWebRequest.Get(url);
            www.SetRequestHeader("token", token);

            var operation = www.SendWebRequest();

            await UniTask.WaitUntil(() => operation.isDone);

            if (www.result != UnityWebRequest.Result.Success)
            {
                throw new Exception(www.error);
            }

            return www.downloadHandler;
        }



        /// <summary>
        /// Uses the three-argument request constructor (name, nickname, spaceId); CreateSpacePlus
        /// below uses the four-argument one with place and spot ids, and both post to the same
        /// endpoint.
        /// </summary>
        public async UniTask<string> CreateSpacePlusBySpaceId(string token, string projectName, string nickname, string spaceId)
        {
            var request = new CreateMapStudioThemeRequest(projectName, nickname, spaceId);
            return await service.CreateSpacePlus(token, request).ObserveOn(Scheduler.MainThreadIgnoreTimeScale).ToTask();
        }

        public async UniTask<List<SpacePlusResponse>> GetSpacePlusBySpaceId(string token, string spaceId)
        {
            // Named spaceId argument followed by positional nulls for placeId and spotId, so only
            // the space filter is set.
            return await service.GetSpacePlus(token, spaceId: spaceId, null, null).ObserveOn(Scheduler.MainThreadIgnoreTimeScale).ToTask();
        }

        public async UniTask<List<SpacePlusResponse>> GetSpacePlusByProjectId(string token, string projectId, bool mytheme = false)
        {
            return await service.GetSpacePlusByProjectId(token, projectId, mytheme).ObserveOn(Scheduler.MainThreadIgnoreTimeScale).ToTask();
        }

        public async UniTask<string> CreateSpacePlus(string token, string projectName, string nickname, string placeId, string spotId)
        {
            var request = new CreateMapStudioThemeRequest(projectName, nickname, placeId, spotId);
            return await service.CreateSpacePlus(token, request).ObserveOn(Scheduler.MainThreadIgnoreTimeScale).ToTask();
        }

        public async UniTask<List<SpacePlusResponse>> GetSpacePlus(string token, string placeId, string spotId)
        {
            // Space id is passed as null, so only the place and spot filters are set.
            return await service.GetSpacePlus(token, null, placeId, spotId).ObserveOn(Scheduler.MainThreadIgnoreTimeScale).ToTask();
        }
    }
}
