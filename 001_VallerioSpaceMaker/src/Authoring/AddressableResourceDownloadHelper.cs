/*
 * Loads remote Addressables content for a given catalog URI. On Start it clears its handle
 * dictionary and hooks Addressables.WebRequestOverride, so every Addressables web request in the
 * app gets a "token" header from the stored bearer string. Callers set that string with SetToken,
 * then load a content catalog to get its resource locations, optionally filtered to one asset
 * type. They then load a single asset from a chosen location while receiving progress callbacks.
 * The header is read at request time, so SetToken has to run before the catalog or asset request
 * goes out.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.Networking;
using UnityEngine.ResourceManagement;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using AsyncOperationStatus = UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus;
using Task = System.Threading.Tasks.Task;

namespace Vallerio.SpaceMaker.Authoring
{
    public class AddressableResourceDownloadHelper : MonoBehaviour
    {
        private readonly Dictionary<string, AsyncOperationHandle> asyncOperationHandles =
            new Dictionary<string, AsyncOperationHandle>();

        private string bearerToken;

        private void Start()
        {
            // Forget starts the UniTask without awaiting it, so Start does not wait on it.
            CleanBundleCache().Forget();
            // The hook is global to Addressables, not limited to loads started through this
            // helper.
            UnityEngine.AddressableAssets.Addressables.WebRequestOverride += SetHeader;
        }

        public void SetToken(string bearerToken)
        {
            this.bearerToken = bearerToken;
        }

        private async UniTask CleanBundleCache()
        {
            asyncOperationHandles.Clear();
        }

        private void SetHeader(UnityEngine.Networking.UnityWebRequest unityWebRequest)
        {
            unityWebRequest.uri = new Uri(unityWebRequest.uri.ToString());
            // The header name is "token", and its value is whatever SetToken stored, such as
            // "Bearer abc". A null token is sent as an empty string, so the header is always
            // present.
            unityWebRequest.SetRequestHeader("token", bearerToken ?? "");
        }

        /// <summary>
        /// Loads the catalog, asks for locations of every catalog key, and keeps those whose
        /// ResourceType is exactly T and whose primary key is a catalog key. A subclass of T does
        /// not match, so T = Object would drop GameObject locations.
        /// </summary>
        public async UniTask<IList<IResourceLocation>> LoadAddressableLocations<T>(string uri)
        {
            var catalogAsyncOperation = UnityEngine.AddressableAssets.Addressables.LoadContentCatalogAsync(uri);

            var catalog = await catalogAsyncOperation.Task;

            // Union mode returns a location if it matches any one of the keys, not all of them.
            var locationHandle = UnityEngine.AddressableAssets.Addressables.LoadResourceLocationsAsync(
                catalog.Keys,
                UnityEngine.AddressableAssets.Addressables.MergeMode.Union,
                typeof(UnityEngine.Object));

            var locations = await locationHandle.Task;

            // Addressable에서 항목을 찾지 못했음을 나타냅니다.
            if (locations == null)
            {
                return null;
            }

            // An empty result is returned as null rather than an empty list, so callers must check
            // for null.
            if (locations.Count <= 0)
            {
                return null;
            }
            
            var result = locations
                .Where(loc => loc.ResourceType == typeof(T))
                .Where(loc => catalog.Keys.Contains(loc.PrimaryKey))
                .ToList();

            return result;
        }
        /// <summary>
        /// Same flow as the generic overload but without the type filter: every location whose
        /// primary key is a catalog key is returned.
        /// </summary>
        public async UniTask<IList<IResourceLocation>> LoadAddressableLocations(string uri)
        {
            var catalogAsyncOperation = UnityEngine.AddressableAssets.Addressables.LoadContentCatalogAsync(uri);

            var catalog = await catalogAsyncOperation.Task;

            var locationHandle = UnityEngine.AddressableAssets.Addressables.LoadResourceLocationsAsync(
                catalog.Keys,
                UnityEngine.AddressableAssets.Addressables.MergeMode.Union,
                typeof(UnityEngine.Object));

            var locations = await locationHandle.Task;
            
            // Addressable에서 항목을 찾지 못했음을 나타냅니다.
            if (locations == null)
            {
                return null;
            }
            
            if (locations.Count <= 0)
            {
                return null;
            }

            return locations.Where(loc => catalog.Keys.Contains(loc.PrimaryKey)).ToList();
        }

        /// <summary>
        /// Finds by reflection the LoadAssetAsync overload whose single parameter is an
        /// IResourceLocation. It closes that overload over T and invokes it statically with the
        /// location, then waits on the handle through AssetAsync. It returns null if no such
        /// overload exists.
        /// </summary>
        public async Task<T> LoadAddressableAsset<T>(IResourceLocation location, Action<float> progressAssetLoad)
            where T : UnityEngine.Object
        {
            var loadAssetAsync = typeof(UnityEngine.AddressableAssets.Addressables)
                .GetMethods()
                .FirstOrDefault(m => m.Name == nameof(UnityEngine.AddressableAssets.Addressables.LoadAssetAsync)
                                     && m.GetParameters().Length == 1
                                     && m.GetParameters()[0].ParameterType == typeof(IResourceLocation));

            if (loadAssetAsync == null)
            {
                return null;
            }

            var method = loadAssetAsync.MakeGenericMethod(typeof(T));
            var loader = (AsyncOperationHandle<T>)method.Invoke(null, new object[] { location });
            return await AssetAsync(loader, progressAssetLoad);
        }

        /// <summary>
        /// Polls the handle once per Task.Yield and reports PercentComplete, which runs from 0 to
        /// 1, until the handle is done or reports Failed.
        /// </summary>
        private async Task<T> AssetAsync<T>(AsyncOperationHandle<T> loader, Action<float> progressAssetLoad)
        {
            while (!loader.IsDone)
            {
                if (loader.Status == AsyncOperationStatus.Failed)
                {
                    break;
                }
                
                progressAssetLoad?.Invoke(loader.PercentComplete);
                await Task.Yield();
            }

            // Awaiting the handle's Task after the loop still gives a result when the loop left
            // early on failure.
            var asset = await loader.Task;

            // A stored operation exception is rethrown, so a failed load surfaces to the caller
            // instead of returning a null asset.
            if (loader.OperationException != null)
            {
                throw loader.OperationException;
            }

            return asset;
        }
    }
}
