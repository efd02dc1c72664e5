/*
 * Declares the asset container, upload location and studio theme endpoints as a Retrofit-style
 * interface, where attributes map each parameter to a header, query string, path segment or JSON
 * body. Every method returns an IObservable of its response type. The authorization token is
 * passed on each call rather than held by the interface, and ResourceManagerService implements
 * these methods by forwarding them to the adapter.
 */
using Retrofit.Methods;
using Retrofit.Parameters;
using System;
using System.Collections.Generic;

namespace Vallerio.SpaceMaker.Authoring
{
    /// <summary>
    /// Selects which API domain the network provider builds an adapter for; ResourceDomain is the
    /// only category.
    /// </summary>
    public enum APICategory
    {
        ResourceDomain
    }

    public interface IResourceManaging
    {
        [Headers(new string[] { "Content-Type: application/json" })]
        [Post("/assets")]
        IObservable<int> CreateAddressableContainer([Header("Authorization")] string appToken, [Body] CreateAddressableContainerRequest request);

        /// <summary>
        /// Asks the server for a tus upload URI and resource URI for one file, scoped by target OS
        /// and catalog uuid.
        /// </summary>
        [Headers(new string[] { "Content-Type: application/json" })]
        [Post("/assets/tusUpload")]
        IObservable<TUSUploadResponse> CreateAddressableResourceLocation([Header("Authorization")] string appToken, [Query("os")] string os, [Query("catalogUuid")] string catalogUuid, [Body] TUSResourceLocationRequest request);

        [Headers(new string[] { "Content-Type: application/json" })]
        [Patch("/v2/users/studio/themes/{projectId}")]
        IObservable<string> UpdateMapStudioTheme([Header("Authorization")] string userToken, [Path("projectId")] string projectId, [Body] UpdateMapStudioThemeRequest request);

        [Headers(new string[] { "Content-Type: application/json" })]
        [Post("/v2/assets/studio/themes/tusUpload")]
        IObservable<TUSUploadResponse> CreateMapStudioThemeTUSLocation([Header("Authorization")] string userToken, [Body] TUSProjectLocationRequest request);

        [Headers(new string[] { "Content-Type: application/json" })]
        [Post("/v2/assets/studio/resources/tusUpload")]
        IObservable<TUSUploadResponse> CreateThemeResoruceTUSLocation([Header("Authorization")] string userToken, [Body] TUSProjectLocationRequest request);

        /// <summary>
        /// All three filters are optional and default to null.
        /// </summary>
        [Headers(new string[] { "Content-Type: application/json" })]
        [Get("/assets")]
        IObservable<List<AddressableAssetMetaResponse>> GetAddressableAssetMetas([Header("Authorization")] string token, [Query("mainCategory")] string mainCategory = null, [Query("subCategory")] string subCategory = null, [Query("os")] string os = null);

        [Headers(new string[] { "Content-Type: application/json" })]
        [Get("/assets/{id}")]
        IObservable<AddressableAssetMetaResponse> GetAddressableAssetMeta([Header("Authorization")] string token, [Path("id")] long assetId, [Query("os")] string os);

        [Headers(new string[] { "Content-Type: application/json" })]
        [Post("/v2/users/studio/themes")]
        IObservable<string> CreateSpacePlus([Header("Authorization")] string userToken, [Body] CreateMapStudioThemeRequest request);

        /// <summary>
        /// Shares its GET path with GetSpacePlusByProjectId; the two differ only in which query
        /// parameters they send.
        /// </summary>
        [Get("/v2/users/studio/themes")]
        IObservable<List<SpacePlusResponse>> GetSpacePlus([Header("Authorization")] string token, [Query("spaceId")] string spaceId = null, [Query("placeId")] string placeId = null, [Query("spotId")] string spotId = null);

        /// <summary>
        /// mytheme defaults to false and is sent as a query flag alongside projectId.
        /// </summary>
        [Headers(new string[] { "Content-Type: application/json" })]
        [Get("/v2/users/studio/themes")]
        IObservable<List<SpacePlusResponse>> GetSpacePlusByProjectId([Header("Authorization")] string token, [Query("projectId")] string projectId, [Query("mytheme")] bool mytheme = false);
    }
}
