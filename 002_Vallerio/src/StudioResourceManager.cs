/*
 * Acts as a scene component that forwards each service request unchanged to a serialized
 * AuthorResourceServiceManager and awaits its result. Those requests cover tokens, project ids,
 * addressable containers, catalog and resource uploads, space-plus and theme queries, and
 * downloads. It also wraps the native file browser's callback-based OpenFilesAsync and
 * OpenFoldersAsync in a UniTaskCompletionSource so callers can await the picked paths. A picked
 * folder is walked into a tree of DirectoryItem nodes kept in one shared root field, and
 * CreateDirectoryTreeList can flatten that tree into indented lines. Awake has to run before any
 * dialog method, because it is what fetches the browser instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Crosstales.Common.Util;
using Crosstales.FB;
using Cysharp.Threading.Tasks;
using Vallerio.SpaceMaker.Authoring;
using UnityEngine;
using UnityEngine.ResourceManagement.ResourceLocations;
using GameObject = UnityEngine.GameObject;

/// <summary>
///    Handles resource management including authentication, uploading, downloading, managing authorized places,
///    and integrating Addressable assets. It acts as a central hub for resource-related operations in the application.
/// </summary>
public class StudioResourceManager : MonoBehaviour
{
    /// <summary>
    /// One instance serves every OpenFolder call. Each pick overwrites its Name, IsDirectory and
    /// Children, so a tree returned earlier is the same object and changes with the next pick.
    /// </summary>
    private readonly DirectoryItem rootDirectoryItem = new DirectoryItem();

    /// <summary>
    /// Set in the inspector. Every forwarding method dereferences it without a check, so if it is
    /// left unassigned those calls throw NullReferenceException.
    /// </summary>
    [SerializeField] private AuthorResourceServiceManager authorResourceManager;

    private FileBrowser fileBrowser;

    private void Awake()
    {
        // The file, image and folder dialog methods use this field, so calling them before Awake
        // has run would dereference null.
        fileBrowser = Singleton<FileBrowser>.Instance;
    }

    /// <summary>
    /// Only hands the token to the service manager; how it is stored and which requests use it is
    /// decided there.
    /// </summary>
    public void SetUserToken(string token)
    {
        authorResourceManager.AddUserToken(token);
    }

    public void SetAppToken(string token)
    {
        authorResourceManager.AddAppToken(token);
    }

    public void SetSpacePlusId(string projectId)
    {
        authorResourceManager.SetSpacePlusId(projectId);
    }

    public async UniTask<int> CreateAddressableContainer(string mainCategory, string subCategory, string assetName)
    {
        return await authorResourceManager.CreateAddressableContainer(mainCategory, subCategory, assetName);
    }

    /// <summary>
    /// The progress callback is passed through as is and receives int values from the service
    /// manager's upload.
    /// </summary>
    public async UniTask<string> UploadCatalogJSON(string addressableAssetId, string os, FileInfo fileInfo, Action<int> progress)
    {
        return await authorResourceManager.UploadCatalogJSON(addressableAssetId, os, fileInfo, progress);
    }

    public async UniTask UploadAddressableResource(string catalogUuid, int adddressableAssetId, string os, FileInfo fileInfo, Action<int> progress)
    {
        await authorResourceManager.UploadAddressableResource(catalogUuid, adddressableAssetId, os, fileInfo, progress);
    }

    public async UniTask<List<SpacePlusResponse>> GetUserSpacePlusBySpaceId(string spaceId)
    {
        return await authorResourceManager.GetUserSpacePlusBySpaceId(spaceId);
    }

    public async UniTask<List<SpacePlusResponse>> GetAppSpacePlusBySpaceId(string spaceId)
    {
        return await authorResourceManager.GetAppSpacePlusBySpaceId(spaceId);
    }

    public async UniTask<AddressableAssetMetaResponse> GetAddressableAsset(long assetId, string os)
    {
        return await authorResourceManager.GetAddressableAsset(assetId, os);
    }

    public async UniTask<AddressableAssetMetaResponse> GetUserAddressableAsset(long assetId, string os)
    {
        return await authorResourceManager.GetUserAddressableAsset(assetId, os);
    }

    /// <summary>
    /// Returns a two-level grouping, outer key then inner key, each leaf a list of asset metadata;
    /// the grouping itself is built by the service manager.
    /// </summary>
    public async UniTask<Dictionary<string, Dictionary<string, List<AddressableAssetMetaResponse>>>> GetUserAddressableAssetMetaByMainCategory(string os)
    {
        return await authorResourceManager.GetUserAddressableAssetMetaByMainCategory(os);
    }

    public async UniTask<Dictionary<string, Dictionary<string, List<AddressableAssetMetaResponse>>>> GetAppAddressableAssetMetaByMainCategory(string os)
    {
        return await authorResourceManager.GetAppAddressableAssetMetaByMainCategory(os);
    }

    public async UniTask<Dictionary<string, List<AddressableAssetMetaResponse>>> GetUserAddressableAssetMetaByCategory(string os)
    {
        return await authorResourceManager.GetUserAddressableAssetMetaByCategory(os);
    }

    public async UniTask<Dictionary<string, List<AddressableAssetMetaResponse>>> GetAppAddressableAssetMetaByCategory(string os)
    {
        return await authorResourceManager.GetAppAddressableAssetMetaByCategory(os);
    }

    /// <summary>
    /// The generic overload passes T through, while the one below forwards only the uri.
    /// </summary>
    public async UniTask<IList<IResourceLocation>> LoadAddressableLocations<T>(string uri) where T : UnityEngine.Object
    {
        return await authorResourceManager.LoadAddressableLocations<T>(uri);
    }

    public async UniTask<IList<IResourceLocation>> LoadAddressableLocations(string uri)
    {
        return await authorResourceManager.LoadAddressableLocations(uri);
    }

    public async UniTask<T> LoadAddressableAsset<T>(IResourceLocation location, Action<float> progressAssetLoad) where T : UnityEngine.Object
    {
        return await authorResourceManager.LoadAddressableAsset<T>(location, progressAssetLoad);
    }

    public async UniTask<string> CreateSpacePlusBySpaceId(string projectName, string nickname, string spaceId)
    {
        return await authorResourceManager.CreateSpacePlusBySpaceId(projectName, nickname, spaceId);
    }

    public async UniTask<string> UpdateMapStudioTheme(string projectId, string themeName, string themeDescription, string themeThumbnailUri, string nickname)
    {
        return await authorResourceManager.UpdateMapStudioTheme(projectId, themeName, themeDescription, themeThumbnailUri, nickname);
    }

    public async UniTask<TUSUploadResponse> UploadMapStudioTheme(string projectId, FileInfo fileInfo, Action<int> progress)
    {
        return await authorResourceManager.UploadMapStudioTheme(projectId, fileInfo, progress);
    }

    public async UniTask<TUSUploadResponse> UploadSpacePlusResource(FileInfo fileInfo, Action<int> progress)
    {
        return await authorResourceManager.UploadSpacePlusResource(fileInfo, progress);
    }

    public async UniTask<ResourceDownloadInfo> GetAppResourceDownloadInfo(string uri)
    {
        return await authorResourceManager.GetAppResourceDownloadInfo(uri);
    }

    public async UniTask<ResourceDownloadInfo> GetUserResourceDownloadInfo(string uri)
    {
        return await authorResourceManager.GetUserResourceDownloadInfo(uri);
    }

    public async UniTask<string> GetUserXMLData(string uri)
    {
        return await authorResourceManager.GetUserXMLData(uri);
    }

    /// <summary>
    /// isUnique defaults to false and is passed on untouched; what it changes about the saved file
    /// is decided in the service manager.
    /// </summary>
    public async UniTask DownloadAndSavedResource(string resourceURI, string fileName, string loadDirectoryPath, bool isUnique = false)
    {
        await authorResourceManager.DownloadAndSavedResource(resourceURI, fileName, loadDirectoryPath, isUnique);
    }

    public async UniTask<string> OpenSingleImageFile()
    {
        // Only these three extensions reach OpenSingleFile, which labels its filter as images
        // whatever extensions it receives and returns the first picked path or null.
        return await OpenSingleFile(new[]
        {
            "png", "jpg", "jpeg"
        });
    }

    /// <summary>
    ///  Open File Explorer 
    /// </summary>
    public async UniTask<string[]> OpenFiles()
    {
        // The completion source turns the browser's callback into an awaitable task. TrySetResult
        // means that a second invocation of the callback is ignored rather than throwing.
        var completed = new UniTaskCompletionSource<string[]>();

        var extensions = new[]
        {
            new ExtensionFilter("All File", "*"),
        };

        // The boolean is true here and false in OpenSingleFile, and the single "*" filter lets any
        // file type through. The three empty strings are passed as they are.
        fileBrowser.OpenFilesAsync((filePaths) =>
        {
            completed.TrySetResult(filePaths);
        }, "", "", "", true, extensions);

        // Completes only when the callback fires. If the browser never invokes it, this await
        // never finishes, and a null or empty array is returned to the caller unchanged.
        return await completed.Task;
    }

    /// <summary>
    ///     Opens a single file using the native file explorer.
    /// </summary>
    public async UniTask<string> OpenSingleFile(string[] extensions)
    {
        var completed = new UniTaskCompletionSource<string[]>();

        var filters = new[]
        {
            new ExtensionFilter("Image(.jpg, .png)", extensions),
        };

        fileBrowser.OpenFilesAsync((filePahts) =>
        {
            completed.TrySetResult(filePahts);
        }, "", "", "", false, filters);

        var result = await completed.Task;

        // A cancelled dialog can give null or an empty array, and both become null. When several
        // paths come back, only the first is used.
        if (result == null)
        {
            return null;
        }

        if (result.Count() > 0)
        {
            return result[0];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    ///  Opens a folder using the native file explorer and returns the root directory items.
    /// </summary>
    /// <returns>The root directory item</returns>
    public async UniTask<DirectoryItem> OpenFolder()
    {
        var completed = new UniTaskCompletionSource<string[]>();

        fileBrowser.OpenFoldersAsync((folderPaths) =>
        {
            completed.TrySetResult(folderPaths);
        }, "", "", true);

        var path = await completed.Task;

        // Cancelling gives null or an empty array. Even though the dialog is opened with true,
        // only path[0] is walked below.
        if (path == null || path.Length == 0)
        {
            return null;
        }

        // Rebuilds the shared root in place, so the returned reference is always rootDirectoryItem
        // itself.
        CreateDirectoryItem(path[0], rootDirectoryItem);

        return rootDirectoryItem;
    }

    /// <summary>
    ///     Creates a tree structure of directories and files by recursively traversing them within a specified path.
    /// </summary>
    /// <param name="directoryPath">The root directory whose contents will form the basis of the tree structure.</param>
    /// <param name="parent">The parent directory item in the tree structure.</param>
    public void CreateDirectoryItem(string directoryPath, DirectoryItem parent)
    {
        // Path.GetFileName gives the last segment, for example "C:/work/proj" gives "proj". A path
        // ending in a separator gives an empty name.
        parent.Name = Path.GetFileName(directoryPath);
        parent.IsDirectory = true;
        // A fresh list replaces whatever tree this node held before, so nodes from an earlier walk
        // are dropped.
        parent.Children = new List<DirectoryItem>();

        // Subfolders are recursed into before files are listed, so each Children list holds
        // folders first, then files, each group in the order the Directory call returns. Recursion
        // depth equals folder nesting, and any IO or access exception from these calls propagates
        // to the caller.
        var subDirectories = Directory.GetDirectories(directoryPath);

        foreach (var subDirectory in subDirectories)
        {
            var child = new DirectoryItem();

            CreateDirectoryItem(subDirectory, child);

            parent.Children.Add(child);
        }

        var files = Directory.GetFiles(directoryPath);

        foreach (var file in files)
        {
            // File nodes keep Children null, and CreateDirectoryTreeList relies on that null check
            // to stop recursing.
            var child = new DirectoryItem
            {
                Name = Path.GetFileName(file),
                IsDirectory = false,
            };

            parent.Children.Add(child);
        }
    }

    /// <summary>
    ///     Recursively traverses the directory structure and returns a list of indented names for directories and files.
    /// </summary>
    /// <param name="item">The current directory item to start the traversal from.</param>
    /// <param name="indent">Indentation used to differentiate parent directory and child directory.</param>
    /// <returns>A list of indented names for directories and files.</returns>
    public List<string> CreateDirectoryTreeList(DirectoryItem item, string indent = "")
    {
        // Each level adds two spaces. For a root "proj" with folder "img" holding "a.png", plus
        // file "b.txt", the result is "proj", "  img", "    a.png", "  b.txt" in that order.
        var result = new List<string> { indent + item.Name };

        if (item.Children != null)
        {
            foreach (var child in item.Children)
            {
                result.AddRange(CreateDirectoryTreeList(child, indent + "  "));
            }
        }

        return result;
    }

    /// <summary>
    /// Theme creation goes to the same CreateSpacePlus service call, keyed by place and spot ids,
    /// and returns its string result.
    /// </summary>
    public async UniTask<string> CreateMapStudioTheme(string projectName, string nickname, string placeId, string spotId)
    {
        return await authorResourceManager.CreateSpacePlus(projectName, nickname, placeId, spotId);
    }

    /// <summary>
    /// The user and app variants below differ only in which service method they call; both filter
    /// by the same place and spot ids.
    /// </summary>
    public async UniTask<List<SpacePlusResponse>> GetUserMapStudioThemes(string placeId, string spotId)
    {
        return await authorResourceManager.GetUserSpacePlus(placeId, spotId);
    }

    public async UniTask<List<SpacePlusResponse>> GetAppMapStudioThemes(string placeId, string spotId)
    {
        return await authorResourceManager.GetAppSpacePlus(placeId, spotId);
    }
}
