/*
 * Drives an authoring screen that scans a local folder tree of built addressable assets, uploads
 * them to a remote service, and can list and load assets already uploaded. Start fetches an app
 * token, loads the saved StudioResourceLocalMeta and wires the buttons. The show button fills
 * uploadReadyResource through CreateUploadReadyResource, UpdateCatelogJSONLocalPath and
 * SetSubResourceFilePath, and the upload buttons read that list, so it has to be pressed first.
 * Each upload sends the catalog and then the remaining files, and records the container id and the
 * resource in localMeta; the upload-all path saves it through jsonConvert.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cysharp.Threading.Tasks;
using Vallerio.Passport;
using Vallerio.SpaceMaker.Authoring;
using TMPro;
using UniRx;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.UI;
using ContentStudio;

public class StudioResourceView : MonoBehaviour
{
    [SerializeField]
    private XRStudioSceneEnvSO studioSceneEnvSO;
    
    [SerializeField]
    private StudioResourceManager resourceManager;

    [SerializeField]
    private StudioResourceJSONConverter jsonConvert;

    [SerializeField]
    private StudioTokenManager studioTokenManager;

    [SerializeField]
    private NetworkProviderSO networkProviderSO;

    [Header("UI")]
    [SerializeField]
    private Button loginButton;
    
    [SerializeField]
    private Button showUploadReadyResourceButton;
    
    [SerializeField]
    private Button uploadResourceButton;
    
    [SerializeField]
    private Button uploadAllResourceButton;
    
    [SerializeField]
    private TextMeshProUGUI logTextTMP;
    
    [SerializeField]
    private TextMeshProUGUI logInStatusTextTMP;
    
    [SerializeField]
    private GameObject assetsScrollViewContent;
    
    [SerializeField]
    private GameObject assetsScrollCellPrefab;
    
    [SerializeField]
    private Image thumbNailImage;
    
    [Header("Mode")]
    [SerializeField]
    private string WaitingUploadResourcePath;
    
    [Header("Impoter")]
    [SerializeField]
    private Button downloadResourceButton;

    /// <summary>
    /// Filled only by GetUploadReadyDirectories and null until then; the indices passed to
    /// UploadAddressableResource refer to this list.
    /// </summary>
    private List<UploadReadyResource> uploadReadyResource;
    
    [SerializeField]
    private StudioLoginView loginView;
    
    /// <summary>
    /// Shared by scanning, uploading and saving. When a scanned item is already known, the object
    /// stored here is the same instance that ends up in uploadReadyResource.
    /// </summary>
    private StudioResourceLocalMeta localMeta;

    private async void Start()
    {
        studioTokenManager.SetConfiguration();
        studioTokenManager.SetStudioConfig(gameObject);

        // The listeners below are attached only after this await completes, so the buttons do
        // nothing until the app token has been fetched.
        var appClientToken = await studioTokenManager.GetAppToken();
        resourceManager.SetAppToken(appClientToken.access_token);
        
        // Load returns null when no file exists or it cannot be parsed, and an empty meta is used
        // instead.
        localMeta = jsonConvert.Load() ?? new StudioResourceLocalMeta();
        
        loginButton.onClick.AddListener(() =>
        {
            loginView.ShowLoginView();
        });
        
        showUploadReadyResourceButton.onClick.AddListener(async () =>
        {
            GetUploadReadyDirectories();

        });
        
        
        // Uploads run one after another in list order. An exception from any item leaves the loop
        // before Save, so ids gathered so far exist only in memory.
        uploadAllResourceButton.onClick.AddListener(async () =>
        {
            var count = uploadReadyResource.Count();
            for (int i = 0; i < count; i++)
            {
                await UploadAddressableResource(i);
            }
            
            jsonConvert.Save(localMeta);
            jsonConvert.OpenSavedDirectory();
            DebugLog($"TUS upload for all resources has been completed.", Color.red);
        });
        
        // Uploads only the entry with that exact name, and unlike the upload-all path it does not
        // save localMeta afterward.
        uploadResourceButton.onClick.AddListener(async () =>
        {
            var index = uploadReadyResource
                .Select((value, index) => (index, value))
                .Where(r => r.value.name == "36R_BlackFrame").First().index;
            await UploadAddressableResource(index);
            jsonConvert.OpenSavedDirectory();
        });

        // Updates the status label on every login state change. A failure reading the user name is
        // logged, and the label keeps its default prompt. AddTo ties the subscription's lifetime
        // to this GameObject.
        studioTokenManager.UserLoginProperty.Subscribe(state =>
        {
            var userInfo = "Let's go logIn.";
            if (state == UserLoginState.Login)
            {
                try
                {
                    userInfo = studioTokenManager.GetUserName;
                }
                catch (Exception e)
                {
                    DebugLog($"{e.Message}", Color.red);
                }
            }
            logInStatusTextTMP.text = userInfo;
        }).AddTo(gameObject);
        
        // addressable asset import 
        downloadResourceButton.onClick.AddListener(async () =>
        {
            DebugLog($"downloadResourceButton !");
            // Lists remote assets for the current platform grouped by category and adds one cell
            // per asset. Earlier cells are not removed, so repeated presses add duplicates.
            Dictionary<string, List<AddressableAssetMetaResponse>> assets = await resourceManager.GetAppAddressableAssetMetaByCategory(AuthoringConstants.GetPlatformName());
            CreateItemDownloadButton(assets);
        });
    }
    
    /// <summary>
    /// Reuses a stored container id or creates a container, then uploads the catalog file and sends
    /// the remaining files to the URI the catalog upload returned.
    /// </summary>
    async UniTask UploadAddressableResource(int index)
    {
        DebugLog("");
        DebugLog("");
        UploadReadyResource readyResoruce = uploadReadyResource[index];
        var mainCategory = readyResoruce.mainCategory;
        var category = readyResoruce.subCategory;
        var itemName = readyResoruce.name;
        
        // Each of the three names is required; an empty one throws before anything is sent.
        if (string.IsNullOrEmpty(mainCategory))
        {
            throw new Exception("Main Category Name is Empty");
        }
        
        if (string.IsNullOrEmpty(category))
        {
            throw new Exception("Category Name is Empty");
        }
        
        if (string.IsNullOrEmpty(itemName))
        {
            throw new Exception("item Name is Empty");
        }
        
        // catalogLocalPath is null when no catalog file was found in the resource root, and
        // FileInfo then throws.
        FileInfo fileInfo = new FileInfo(readyResoruce.catalogLocalPath);
        
        var log = string.Empty;
        
        // The id is looked up by primaryKey, while the meta below is stored under itemPrimaryKey.
        // ReloadRemoteResourceMeta stores ids under main/sub/name and metas under
        // main/sub/name/os, so there every OS build of one item shares a single id.
        long assetContainerId = localMeta.GetAssetId(readyResoruce.primaryKey) ??
                                await resourceManager.CreateAddressableContainer(mainCategory, category, itemName);
        
        log = $"{mainCategory} | {category} | {itemName} | {assetContainerId} | Start uploading the item.";
        DebugLog(log ,Color.yellow);
        
        //found catalog.json
        string remoteURI = await resourceManager.UploadCatalogJSON((assetContainerId).ToString(), readyResoruce.os, fileInfo, (progress) => { });
        
        //found file list
        await UploadSubResourceFiles(readyResoruce, remoteURI, (int)assetContainerId);
        
        // Recorded only after the catalog and all sub files are uploaded. A failure earlier leaves
        // localMeta unchanged for this item, even if a container was just created remotely.
        localMeta.AddAssetId(readyResoruce.primaryKey, assetContainerId);
        localMeta.AddMeta(readyResoruce.itemPrimaryKey, readyResoruce);
        
        DebugLog($"Upload of the item has been completed.",Color.yellow);
        DebugLog("");
        DebugLog("");
    }

    /// <summary>
    /// 에셋 번들 로드 테스트 코드 입니다. 
    /// </summary>
    /// <param name="catalogPath"></param>
    async UniTask LoadVallerioDefaultAssetAddressable(string catalogPath)
    {
        // Only the first GameObject location and the first AddressableResourceMetaSO location are
        // used; any others in the catalog are ignored.
        var locations = await resourceManager.LoadAddressableLocations(catalogPath);
        
        IResourceLocation prefabLocation = locations.Where(location => location.ResourceType == typeof(GameObject)).FirstOrDefault();
        IResourceLocation addressableMetaLocation = locations.Where(location => location.ResourceType == typeof(AddressableResourceMetaSO)).FirstOrDefault();
        
        GameObject loadGameObejct = null;

        if (prefabLocation != null)
        {
            loadGameObejct = await resourceManager.LoadAddressableAsset<GameObject>(prefabLocation, progress =>
            {
                Debug.Log(progress);
            });
        }
        
        // Without a prefab, nothing is instantiated and the meta asset is not loaded.
        if (loadGameObejct == null)
        {
            return;
        }
        
        GameObject instanceGameObject = Instantiate(loadGameObejct);
        
        // When a meta asset exists, the new instance gets a PlacedAsset (added if missing) that
        // carries that meta and a random HSV color.
        if (addressableMetaLocation != null)
        {
            var addressableResourceMeta = await resourceManager.LoadAddressableAsset<AddressableResourceMetaSO>(addressableMetaLocation, progress =>
            {
                Debug.Log(progress);
            });
            
            var placedAsset = instanceGameObject.GetOrAddComponent<PlacedAsset>();
            placedAsset.SetAddressableResourceMetaSO(addressableResourceMeta);

            var color = UnityEngine.Random.ColorHSV();
            placedAsset.SetColor(color);
        }
    }

    void CreateItemDownloadButton(Dictionary<string, List<AddressableAssetMetaResponse>> assets)
    {
        foreach (var category in assets)
        {
            foreach (var asset in category.Value)
            {
                InstantiateAssetInfoButton(asset);
            }
        }
    }

    void InstantiateAssetInfoButton(AddressableAssetMetaResponse meta)
    {
        DebugLog($"Load Asset : {meta.name}");
        var scrollCell = Instantiate(assetsScrollCellPrefab, assetsScrollViewContent.transform).GetComponent<AssetInfoButton>();
        scrollCell.Configuration(meta);
        
        // Pressing a cell loads only the first entry of the asset's resources, by its catalog URI.
        scrollCell.onClick = async (resoruceMeta) =>
        {
            DebugLog($"Resource Meta Data URI : {resoruceMeta.resources.First().catalogUri}");
            await LoadVallerioDefaultAssetAddressable(resoruceMeta.resources.First().catalogUri);
        };
    }
    
    /// <summary>
    /// Sends the files listed in directoryPaths one at a time to the storage location returned by
    /// the catalog upload. Entries with a null or empty file list are skipped, and progress reports
    /// are ignored.
    /// </summary>
    async UniTask UploadSubResourceFiles(UploadReadyResource readyResources, string storageUUID, int addressableAssetId)
    {
        foreach (var path in readyResources.directoryPaths)
        {
            if (path.filePaths != null && path.filePaths.Count > 0)
            {
                foreach (var subFilePath in path.filePaths)
                {
                    FileInfo file = new FileInfo(subFilePath);
                    var log = $"{file.Name} | {file.Length} | {subFilePath} | {storageUUID} | {addressableAssetId}";
                    DebugLog($"Upload Resource File : {log}");
                    await resourceManager.UploadAddressableResource(storageUUID, addressableAssetId, readyResources.os, file, progress =>
                    {

                    });
                }
            }
        }
    }
    
    void UpdateCatelogJSONLocalPath(UploadReadyResource resource)
    {
        // Null or not-ready resources keep whatever catalog path they already had.
        if (resource == null)
        {
            return;
        }
        
        if (!resource.isReady)
        {
            return;
        }
        
        // Takes the first top-level file in the resource root (subfolders and .meta files
        // excluded) whose lowercased name contains both catalog and json. For example,
        // Catalog_Main.json matches and catalog.hash does not; if nothing matches, the path
        // becomes null.
        var catalogLocalPath = Directory.GetFiles(resource.resourceRootPath).ToList().Where(p => !Path.GetExtension(p).Equals(".meta")).ToList().FirstOrDefault(p =>
        {
            var fileName = Path.GetFileName(p).ToLower();
            return fileName.Contains("catalog") && fileName.Contains("json");
        });
        
        resource.catalogLocalPath = catalogLocalPath;
    }
    
    /// <summary>
    /// Recursively adds one entry per directory, depth first from localDirectoryPath, listing its
    /// direct files minus .meta files and the catalog. For a root holding catalog.json and a.bundle
    /// plus a subfolder holding b.bundle, the result is two entries: [a.bundle], then [b.bundle].
    /// </summary>
    void SetSubResourceFilePath(string localDirectoryPath, UploadReadyResource resource)
    {
        StduioResourceDicretoryPath path = new StduioResourceDicretoryPath
        {
            filePaths = Directory.GetFiles(localDirectoryPath).ToList().Where(p => !Path.GetExtension(p).Equals(".meta")).ToList(),
        };
        
        // The catalog is excluded by an exact full-path match, since it is uploaded separately;
        // both paths come from Directory.GetFiles on the same root.
        path.filePaths = path.filePaths.Where(p => p != resource.catalogLocalPath).ToList();
  
        if (resource.directoryPaths == null)
        {
            resource.directoryPaths = new List<StduioResourceDicretoryPath>();
        }
        resource.directoryPaths.Add(path);
        
        string[] directories = Directory.GetDirectories(localDirectoryPath);
        
        if (directories == null || directories.Count() <= 0)
        {
            return;
        }
        
        foreach (string subDirectory in directories)
        {
            string platformName = Path.GetFileNameWithoutExtension(subDirectory);
            SetSubResourceFilePath(subDirectory, resource);
        }
    }
    
    /// <summary>
    /// Walks a fixed layout, root/mainCategory/subCategory/name/environment, and makes one
    /// candidate per environment folder. Returns null, not an empty list, when the root has no
    /// subfolders, and Directory.GetDirectories throws if the root is missing.
    /// </summary>
    List<UploadReadyResource> CreateUploadReadyResource(string rootDirectoryPath)
    {
        List<UploadReadyResource> newUploadReadyResource = new List<UploadReadyResource>();
        
        // get main category 
        string[] rootDirectorys = Directory.GetDirectories(rootDirectoryPath);
        
        if (rootDirectorys == null)
        {
            return null;
        }
        
        if (rootDirectorys.Count() <= 0)
        {
            return null;
        }
        
        // get sub category 
        foreach (string itemDirectory in rootDirectorys)
        {
            string[] itemDirectories = Directory.GetDirectories(itemDirectory);
            if (itemDirectories != null && itemDirectories.Count() > 0)
            {
                // get category 
                foreach (string categoryDirectory in itemDirectories)
                {
                    // get name 
                    string[] categoryDirectories = Directory.GetDirectories(categoryDirectory);
                    if (categoryDirectories != null && categoryDirectories.Count() > 0)
                    {
                        foreach (string addressableNameDirectory in categoryDirectories)
                        {
                            // get environment 
                            string[] addressableNameDirectories = Directory.GetDirectories(addressableNameDirectory);
                            if (addressableNameDirectories != null && addressableNameDirectories.Count() > 0)
                            {
                                foreach (string environmentDirectory in addressableNameDirectories)
                                {
                                    // The check is on the full path, so any folder whose path
                                    // contains that text anywhere is skipped.
                                    if (environmentDirectory.Contains("OrignalResource"))
                                    {
                                        continue;
                                    }
                                    
                                    var uploadReadyResource = new UploadReadyResource
                                    {
                                        mainCategory = Path.GetFileName(itemDirectory),
                                        subCategory = Path.GetFileName(categoryDirectory),
                                        name = Path.GetFileName(addressableNameDirectory),
                                        os = Path.GetFileName(environmentDirectory),
                                        resourceRootPath = environmentDirectory,
                                    };

                                    // An item already in localMeta reuses the stored object,
                                    // keeping its saved fields, instead of the newly built one;
                                    // the scan later mutates that shared object.
                                    var isExisted = localMeta.GetMeta(uploadReadyResource.itemPrimaryKey);
                                    if (isExisted != null)
                                    {
                                        newUploadReadyResource.Add(isExisted);
                                    }
                                    else
                                    {
                                        newUploadReadyResource.Add(uploadReadyResource);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        return newUploadReadyResource;
    }

    /// <summary>
    /// The Select steps run lazily, per element, when ToList enumerates. Only resources whose
    /// isReady is true get a catalog path and a new file list.
    /// </summary>
    void GetUploadReadyDirectories()
    {
        uploadReadyResource = CreateUploadReadyResource(WaitingUploadResourcePath)
            .Where(r => r.isReady)
            .Select(resource =>
            {
                UpdateCatelogJSONLocalPath(resource);
                return resource;
            })
            .Select(resource =>
            {
                // Cleared before rescanning because objects reused from localMeta may already hold
                // lists, which SetSubResourceFilePath would otherwise append to.
                resource.directoryPaths = null;
                SetSubResourceFilePath(resource.resourceRootPath, resource);
                return resource;
            })
            .ToList();
        
        uploadReadyResource.ForEach(r =>
        {
            // The HasAssetId flag shows whether localMeta has a meta entry for the item key: green
            // when present, yellow otherwise.
            var localMetaAssetId = localMeta.GetMeta(r.itemPrimaryKey);
            var assetIdState =
                $"<color=#{ColorUtility.ToHtmlStringRGB(localMetaAssetId != null ? Color.green : Color.yellow)}>HasAssetId : {localMetaAssetId != null}</color>";
            var log = $"{r.mainCategory} | {r.subCategory} | {r.name} | {r.os} | Ready : {r.isReady} || {assetIdState}";
            DebugLog(log, Color.green);
            DebugLog($"resourceRootPath : {r.resourceRootPath}");
            DebugLog($"catalogLocalPath : {r.catalogLocalPath}");
            foreach (var dirs in r.directoryPaths)
            {
                DebugLog($"Has Sub File Count : {dirs.filePaths?.Count()}");
            }

            DebugLog("");
        });
    }
    
    /// <summary>
    /// Writes the plain message to the Unity console and appends it to the on-screen log, wrapped
    /// in a TextMeshPro color tag when a color is given. For example, Color.red yields
    /// &lt;color=#FF0000&gt;msg&lt;/color&gt;. Alpha is dropped, and the on-screen text only grows.
    /// </summary>
    void DebugLog(string msg, Color? color = null)
    {
        Debug.Log(msg);
        if (color != null)
        {
            msg = $"<color=#{ColorUtility.ToHtmlStringRGB((Color) color)}>{msg}</color>";
        }
        
        this.logTextTMP.text = this.logTextTMP.text + "\n" + msg;
    }
    
    /// <summary>
    /// Coroutine that downloads an asset bundle from url and logs and stops on any non-success
    /// result; otherwise it loads a Texture2D by a fixed asset name without keeping it.
    /// </summary>
    IEnumerator LoadAssetBundle(string url)
    {
        // URL를 통해 AssetBundle을 다운로드합니다.
        UnityWebRequest www = UnityWebRequestAssetBundle.GetAssetBundle(url);
        yield return www.SendWebRequest();

        if (www.result != UnityWebRequest.Result.Success)
        {
            Debug.LogError("AssetBundle 다운로드 실패: " + www.error);
            yield break;
        }

        AssetBundle bundle = DownloadHandlerAssetBundle.GetContent(www);
        string assetName = "3";
        bundle.LoadAsset<Texture2D>(assetName);
    }

    /// <summary>
    /// 유니티 Inspector에서 전부 업로드 이후 사용합니다. 
    /// 로컬에 저장된 resource meta Json 이 유실되었을경우 사용합니다. 
    /// 업로드 되어 있는 리소스 정보를 바탕으로 유니티 프로젝트의 resourceData 메타와 id 를 다시 생성합니다.
    /// </summary>
    async UniTask ReloadRemoteResourceMeta()
    {
        // Each remote resource is matched to uploadReadyResource by item key, so that list must
        // already be filled and contain every remote item; otherwise First throws.
        var winResourceMetas = await resourceManager.GetAppAddressableAssetMetaByCategory("StandaloneWindows64");
        var assets = await resourceManager.GetAppAddressableAssetMetaByCategory("WebGL");
        
        StudioResourceLocalMeta studioResourceLocalMeta = new StudioResourceLocalMeta();
        foreach (var category in winResourceMetas)
        {
            foreach (var asset in category.Value)
            {
                foreach (var subAsset in asset.resources)
                {
                    var itemPrimaryKey = $"{asset.mainCategory}/{asset.subCategory}/{asset.name}/{subAsset.os}";
                    var containerPrimaryKey = $"{asset.mainCategory}/{asset.subCategory}/{asset.name}";
                    var data = uploadReadyResource.Where(r => r.itemPrimaryKey == itemPrimaryKey).First();
                    // The same asset id is written once per sub resource under the OS-less
                    // container key; repeats overwrite it with the same value.
                    studioResourceLocalMeta.AddAssetId(containerPrimaryKey, asset.id);
                    studioResourceLocalMeta.AddMeta(itemPrimaryKey, data);
                }
            }
        }
        
        foreach (var category in assets)
        {
            foreach (var asset in category.Value)
            {
                foreach (var subAsset in asset.resources)
                {
                    var itemPrimaryKey = $"{asset.mainCategory}/{asset.subCategory}/{asset.name}/{subAsset.os}";
                    var containerPrimaryKey = $"{asset.mainCategory}/{asset.subCategory}/{asset.name}";
                    var data = uploadReadyResource.Where(r => r.itemPrimaryKey == itemPrimaryKey).First();
                    studioResourceLocalMeta.AddAssetId(containerPrimaryKey, asset.id);
                    studioResourceLocalMeta.AddMeta(itemPrimaryKey, data);
                }
            }
        }
        
        // This replaces the saved file but not the in-memory localMeta field, which keeps its old
        // contents.
        jsonConvert.Save(studioResourceLocalMeta);
        jsonConvert.OpenSavedDirectory();
    }
}
