/*
 * Coordinates a content-studio authoring scene: it holds the scene's dependencies, saves and
 * restores the three layer XML files, publishes them to the server, and tracks points of view for
 * the project start position. Awake must run first, since the other methods use the references it
 * stores. Saving moves the current XML files into a history folder under one shared timestamp and
 * writes new ones; on a failure it moves the newest history copies back before rethrowing. The POV
 * methods share the povControllers list and the last key frame passed to GetCurrentPOVIndex, which
 * SavedStartPOV reads. Loading succeeds once UpdateLoadCount has been called twice, or fails on a
 * timeout.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Vallerio;
using Vallerio.SpaceMaker;
using Vallerio.SpaceMaker.Authoring;
using VallerioXR.Extension;
using UniRx;
using UnityEngine;
using Object = UnityEngine.Object;
using System.Threading.Tasks;
using Debug = UnityEngine.Debug;
using ContentStudio;

public class XRStudioSceneViewModel : Injector
{
    /// <summary>
    /// Index into povControllers of the POV last saved as the project's start position.
    /// </summary>
    public int savedStartPovIndex { get; private set; }
    public List<PovController> povControllers { get; private set; } = new List<PovController>();
    /// <summary>
    /// Becomes true after the first SetFirstStartPovIndex call, which turns later calls into
    /// no-ops.
    /// </summary>
    public bool isSetFirstStartPovIndex { get; private set; }
    public bool hasPOVControllers => this.povControllers.Count != 0;

    private const string historyDateFormat = "yyyyMMddHHmmssfffffff";
    private const string historyDirectoryName = "history";
    public const int FirstStartPOVIndex = 0;

    private MapEventDispatcher mapEventDispatcher;
    private StudioResourceManager resourceManager;
    private XRStudioSceneEnvSO studioSceneEnv;
    private ContentStudioImporter studioImporter;
    private ContentStudioExporter studioExporter;
    private SmoothCameraManager smoothCameraManager;
    private StudioCameraCanvas studioCameraCanvas;
    private SpaceLayer studioProject;
    /// <summary>
    /// Key frame last passed to GetCurrentPOVIndex. SavedStartPOV takes its POV from it, or uses
    /// index 0 when it is null.
    /// </summary>
    private PovKeyFrame currentPovKeyFrame;
    /// <summary>
    /// Count of finished loads, raised by UpdateLoadCount and polled by CheckLoading against
    /// LOAD_COUNT.
    /// </summary>
    private ReactiveProperty<int> loadCount = new ReactiveProperty<int>(0);

    public Action OnLoadXRMap;
    public Action OnLoadSuccess;
    public Action OnLoadFail;

    private const int LOAD_COUNT = 2; // XRMap & Prefab 로드 성공 횟수
    /// <summary>
    /// Seconds, compared with Time.timeSinceLevelLoad, so the limit counts from the scene load and
    /// not from the CheckLoading call.
    /// </summary>
    private const float LOAD_TIMEOUT = 600f;

    private XRStudioSceneViewModel()
    {
    }
    ~XRStudioSceneViewModel()
    {
    }

    public void Awake(MapEventDispatcher mapEventDispatcher, StudioResourceManager resourceManager,
        XRStudioSceneEnvSO studioSceneEnv, ContentStudioImporter studioImporter,
        ContentStudioExporter studioExporter, SmoothCameraManager smoothCameraManager,
        StudioCameraCanvas studioCameraCanvas, SpaceLayer studioProject)
    {
        this.mapEventDispatcher = mapEventDispatcher;
        this.studioSceneEnv = studioSceneEnv;
        this.resourceManager = resourceManager;
        this.studioImporter = studioImporter;
        this.studioExporter = studioExporter;
        this.smoothCameraManager = smoothCameraManager;
        this.studioCameraCanvas = studioCameraCanvas;
        this.studioProject = studioProject;
        // Applies the scene environment's preference to the project before anything is saved or
        // loaded.
        studioProject.SetStudioProjectPreference(studioSceneEnv.spaceLayerPreference);

        this.povControllers.Clear();

        // Only successful map loads raise OnLoadXRMap, and the subscription is disposed together
        // with the camera manager's GameObject.
        mapEventDispatcher.OnMapLoaded
            .Subscribe(isSuceess =>
            {
                if (isSuceess)
                {
                    OnLoadXRMap?.Invoke();
                }
            })
            .AddTo(smoothCameraManager.gameObject);
    }

    private async UniTask<string> SaveToAsset(ContentStudioExporter exporter, string localFilePath, GameObject rootLayerGO)
    {
        Debug.Log("SaveToAsset start");
        // The returned task is tied to the job observable: it completes with localFilePath when
        // the observable completes, or faults with the observable's error.
        var completed = new UniTaskCompletionSource<string>();
        RxJob.Build()
             .ToObservable()
             .Subscribe(job =>
             {
                 // The export call is started with Forget and not awaited here, so the task's
                 // completion follows the job stream rather than this call.
                 exporter.SaveToAsset(job,
                                      rootLayerGO,
                                      localFilePath,
                                      "Vallerio",
                                      AuthoringVersionHelper.version).Forget();
             },
                        error => completed.TrySetException(error),
                        () => completed.TrySetResult(localFilePath));

        var data = await completed.Task;
        return data;
    }

    public async UniTask SavedExportLayer(SpaceLayer preference, string path, GameObject studioProject, GameObject placedAssetLayer, GameObject autoPlayLayer, bool isForPublish)
    {
        // Creating the target and history folders first lets the moves and writes below assume
        // that both exist.
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }

        string xmlHistoryDirectoryPath = Path.Combine(path, historyDirectoryName);
        if (!Directory.Exists(xmlHistoryDirectoryPath))
        {
            Directory.CreateDirectory(xmlHistoryDirectoryPath);
        }

        string placeAssetLayerFileName = AuthoringConstants.PlacedAssetLayerXML;
        string spaceLayerFileName = AuthoringConstants.SpaceLayerXML;
        string autoPlayLayerFileName = AuthoringConstants.AutoPlayLayerXML;

        string placeAssetLayerLocalPath = Path.Combine(path, placeAssetLayerFileName);
        string spaceLayerLocalPath = Path.Combine(path, spaceLayerFileName);
        string autoPlayLayerLocalPath = Path.Combine(path, autoPlayLayerFileName);

        // The three current files are moved to history only when a placed-asset file is present.
        // All three get the same timestamp, so a later restore can find them as one set.
        if (File.Exists(placeAssetLayerLocalPath))
        {
            DateTime utcNow = DateTime.UtcNow;
            MoveSavedFileToHistory(placeAssetLayerLocalPath, xmlHistoryDirectoryPath, utcNow);
            MoveSavedFileToHistory(spaceLayerLocalPath, xmlHistoryDirectoryPath, utcNow);
            MoveSavedFileToHistory(autoPlayLayerLocalPath, xmlHistoryDirectoryPath, utcNow);
        }

        try
        {
            // For publishing, images that point at a local path are flagged for upload, and the
            // auto-play layer is marked as published, before the export runs.
            if (isForPublish)
            {
                var imageExporters = placedAssetLayer.GetComponentsInChildren<ImageExporter>();
                foreach (ImageExporter imageExporter in imageExporters)
                {
                    if (imageExporter.CurrentType == (int)ImageExporter.Type.LocalPath)
                    {
                        imageExporter.SetRequestUpload(true);
                    }
                }

                if (autoPlayLayer.TryGetComponent(out AutoPlayLayer autoPlayLayerExporter))
                {
                    autoPlayLayerExporter.SetRequestPublished(true);
                }
            }

            // The save time is recorded on the preference first. The three layers are then written
            // one after another in a fixed order.
            preference.SetSavedProject((DateTime.UtcNow));
            await SaveToAsset(studioExporter, placeAssetLayerLocalPath, placedAssetLayer);
            await SaveToAsset(studioExporter, spaceLayerLocalPath, studioProject);
            await SaveToAsset(studioExporter, autoPlayLayerLocalPath, autoPlayLayer);

            // With isForce false, the history folder is only removed when it holds no files, so
            // the backups from this save stay in place.
            CleanUPHistoryDirectory(xmlHistoryDirectoryPath, true);
        }
        catch(Exception ex)
        {
            // For each layer, the newest history copy is moved back over the target; a layer with
            // no copy is only deleted by MoveHistoryToSavedFile. The exception is then rethrown to
            // the caller.
            if (Directory.Exists(xmlHistoryDirectoryPath))
            {
                // 각 파일 별 최신 히스토리 파일을 찾아서 원래 위치로 되돌린다
                string lastestSavedPlacedAssetLayerSourcePath = GetLatestSavedHistory(placeAssetLayerLocalPath, xmlHistoryDirectoryPath);
                MoveHistoryToSavedFile(lastestSavedPlacedAssetLayerSourcePath, placeAssetLayerLocalPath);

                string lastestSaveSpaceLayerSourcePath = GetLatestSavedHistory(spaceLayerLocalPath, xmlHistoryDirectoryPath);
                MoveHistoryToSavedFile(lastestSaveSpaceLayerSourcePath, spaceLayerLocalPath);

                string lastestAutoPlayLayerSourcePath = GetLatestSavedHistory(autoPlayLayerLocalPath, xmlHistoryDirectoryPath);
                MoveHistoryToSavedFile(lastestAutoPlayLayerSourcePath, autoPlayLayerLocalPath);

                CleanUPHistoryDirectory(xmlHistoryDirectoryPath, true);
            }

            throw ex;
        }
    }

    public async UniTask PublishedProject(string projectId)
    {
        // Each top-level file in the saved project folder is uploaded. GetFiles does not return
        // subfolders such as history.
        string savedFilePath = studioSceneEnv.savedProjectFolderPath;
        string[] files = Directory.GetFiles(savedFilePath);
        if (files == null || files.Length == 0)
        {
            // With nothing to upload, the method returns and the history folder is left untouched.
            return;
        }

        foreach (string filePath in files)
        {
            FileInfo fileInfo = new FileInfo(filePath);
            await resourceManager.UploadMapStudioTheme(projectId, fileInfo, (progress) =>
            {
            });
            // Waits two seconds between uploads, including after the last one.
            await UniTask.Delay(2000);
        }

        string savedHistoryFilePath = Path.Combine(savedFilePath, historyDirectoryName);
        // After all uploads, the history folder is deleted whatever it holds.
        CleanUPHistoryDirectory(savedHistoryFilePath, true, isForce : true);
    }

    public UniTask<string> OpenImageFile()
    {
        return resourceManager.OpenSingleImageFile();
    }

    public async UniTask<string> OpenImageFileByAssetId(int instanceId, int itemId)
    {
        // A null or empty path from the picker means no file was chosen, so null is returned.
        string filePath = await resourceManager.OpenSingleImageFile();
        if (string.IsNullOrEmpty(filePath))
        {
            return null;
        }

        var extension = Path.GetExtension(filePath);
        var parentDirectoryPath = studioSceneEnv.tempItemResourceFolderPath;
        // The copy is named from the two ids plus the original extension, e.g. ids 3 and 7 with
        // photo.png give 3_7.png.
        var fileName = string.Format($"{instanceId}_{itemId}");
        string tempCopyPath = Path.Combine(parentDirectoryPath, fileName);
        string copyPath;

        if (!Directory.Exists(parentDirectoryPath))
        {
            Directory.CreateDirectory(parentDirectoryPath);
        }
        else
        {
            // Any earlier copy for the same ids is deleted whatever its extension, e.g. 3_7.jpg.
            // This leaves one file per id pair, and the two-argument File.Copy, which does not
            // overwrite, finds no existing target.
            var imageFiles = Directory.GetFiles(parentDirectoryPath);
            var assets = imageFiles.Where((imageFilePath) =>
            {
                var name = Path.GetFileNameWithoutExtension(imageFilePath);
                return fileName.Equals(name);
            });
            foreach (var temp in assets)
            {
                File.Delete(temp);
            }
        }
            
        copyPath = tempCopyPath + extension;
            
        File.Copy(filePath, copyPath);

        return copyPath;
    }

    public async UniTask<SpacePlusResponse> GetSpacePlusList(string spaceId, string projectId)
    {
        // 이미 publish 했던 프로젝트라면 SpaceId, SpaceName(projectName)으로 필터링
        var themeList = await resourceManager.GetUserSpacePlusBySpaceId(spaceId);

        // Returns the first theme whose projectId matches, or the default value when none does.
        return themeList
            .Where(t => t.projectId == projectId)
            .FirstOrDefault();
    }

    public async UniTask<string> CreateMapStudioTheme(UserSpaceInfo spacePlusInfo)
    {
        // A stored publishSpacePlusId is reused. Otherwise a new theme is created, by place and
        // spot ids when the preference has no spaceId, or by spaceId when it has one.
        SpaceLayerPreference preference = studioSceneEnv.spaceLayerPreference;
        string projectId;
        // 이전에 Publish 기록이 없으면 최초 생성으로 간주
        if (preference.publishSpacePlusId == null)
        {
            // 중간에 스캔을 다시하여도 기준이 되는건 처음 Place인 점을 고려
            if (string.IsNullOrEmpty(preference.spaceId))
            {
                projectId = await resourceManager.CreateMapStudioTheme(studioSceneEnv.SpaceName, 
                                                   spacePlusInfo.publisherName, 
                                                   preference.placeId.ToString(), 
                                                   preference.spotId.ToString());
            }
            else
            {
                // 스페이스 프로젝트 생성
                projectId = await resourceManager.CreateSpacePlusBySpaceId(studioSceneEnv.SpaceName, 
                                                                spacePlusInfo.publisherName, 
                                                                preference.spaceId);
            }
        }
        else
        {
            projectId = preference.publishSpacePlusId;
        }

        Debug.Log($"CreateMapStudioTheme projectId : {projectId}");
        // The chosen id is kept both in the preference and in the resource manager.
        preference.SetPublishSpacePlusId(projectId);
        resourceManager.SetSpacePlusId(projectId);

        string imageUrl = spacePlusInfo.imageUrl;
        // When a thumbnail upload is requested, imageUrl is read as a local file path and replaced
        // by the uploaded resource's URI.
        if (spacePlusInfo.needToUploadThumbnail && !String.IsNullOrEmpty(spacePlusInfo.imageUrl))
        {
            FileInfo fileInfo = new FileInfo(spacePlusInfo.imageUrl);
            var imageInfo = await resourceManager.UploadSpacePlusResource(fileInfo, (progress) =>
            {
            });

            imageUrl = imageInfo.resourceUri;
            

            spacePlusInfo.UpdateNeedToUploadThumbnail(imageUrl);
        }

        // Theme details are only sent when the thumbnail or fetch flag is set, as read after the
        // upload step above.
        if (spacePlusInfo.needToUploadThumbnail || spacePlusInfo.needToUploadFetchTheme)
        {
            Debug.Log($"CreateMapStudioTheme UpdateMapStudioTheme");
            await resourceManager.UpdateMapStudioTheme(projectId,
                spacePlusInfo.spaceName,
                spacePlusInfo.description,
                imageUrl,
                spacePlusInfo.publisherName);
        }

        return projectId;
    }

    public async UniTask<GameObject> LoadToPlacedAssetAsync(GameObject rootGO)
    {
        // Returns null when the project folder is missing or holds no placed-asset XML at its top
        // level. Otherwise the first match is imported under rootGO.
        if (!Directory.Exists(studioSceneEnv.projectFolderPathOnProjectStatus))
        {
            return null;
        }

        var paths = Directory.GetFiles(studioSceneEnv.projectFolderPathOnProjectStatus,
                                       AuthoringConstants.PlacedAssetLayerXML,
                                       SearchOption.TopDirectoryOnly);
        if (paths == null || paths.Count() <= 0)
        {
            Debug.LogWarning("File is Empty");
            return null;
        }
        return await studioImporter.LoadToAssetAsync(rootGO, paths[0]);
    }

    public async UniTask<GameObject> LoadAutoPlayLayerAsync(GameObject rootGO)
    {
        if (!Directory.Exists(studioSceneEnv.projectFolderPathOnProjectStatus))
        {
            return null;
        }

        // Same lookup as LoadToPlacedAssetAsync, but for the auto-play layer XML.
        var paths = Directory.GetFiles(studioSceneEnv.projectFolderPathOnProjectStatus, 
                                       AuthoringConstants.AutoPlayLayerXML, 
                                       SearchOption.TopDirectoryOnly);
        if (paths == null || paths.Count() <= 0)
        {
            Debug.LogWarning("File is Empty");
            return null;
        }

        return await studioImporter.LoadToAssetAsync(rootGO, paths[0]);
    }

    public void ResetStudioSceneEnv()
    {
        studioSceneEnv.Initialization();
    }

    public void CameraWarpToPose(PovController pov)
    {
        // Roll is cleared so the camera stays level, e.g. Euler (10, 90, 15) becomes (10, 90, 0),
        // keeping pitch and yaw.
        Quaternion rotation = pov.transform.rotation;
        Vector3 eulerAngles = rotation.eulerAngles;
        eulerAngles.z = 0;

        Quaternion copyQuaternion = Quaternion.Euler(eulerAngles);
        studioCameraCanvas.WarpToPose(pov.transform.position, copyQuaternion);
    }

    public void CameraWarpToPose(Vector3 position, Quaternion rotation)
    {
        // Same levelling as the POV overload, applied to a given position and rotation.
        var euler = rotation.eulerAngles;
        euler.z = 0;

        var copyRotation = Quaternion.Euler(euler);
        studioCameraCanvas.WarpToPose(position, copyRotation);
    }

    public List<PovController> SetPOVControllers(List<PovController> povs)
    {
        // Stores the caller's list itself, not a copy, so later changes to that list are seen by
        // every POV method here.
        this.povControllers = povs;
        return this.povControllers;
    }

    public int ResetStartPOV()
    {
        // Requires at least one POV. Index 0 becomes the start, stored with the camera's current
        // rotation.
        var currentPov = povControllers[FirstStartPOVIndex];
        savedStartPovIndex = FirstStartPOVIndex;
        studioProject.SetStartPosition(currentPov.name, currentPov.transform.position, smoothCameraManager.transform.rotation);

        return savedStartPovIndex;
    }

    public void SetFirstStartPovIndex(int index)
    {
        // Only the first call takes effect; later calls return at once.
        if (isSetFirstStartPovIndex)
        {
            return;
        }

        SavedStartPOVPositionAt(index);
        isSetFirstStartPovIndex = true;
    }

    public int GetCurrentPOVIndex(PovKeyFrame currentPovKeyFrame)
    {
        this.currentPovKeyFrame = currentPovKeyFrame;

        if (currentPovKeyFrame == null)
        {
            return FirstStartPOVIndex;
        }

        // NextPov is preferred over CurrentPov, so a key frame in transition reports its target
        // POV.
        int povInstanceID = (currentPovKeyFrame.NextPov ?? currentPovKeyFrame.CurrentPov).GetInstanceID();
        var povData = povControllers
            .Select((value, index) => (index, value))
            .Where(p => p.value.GetInstanceID() == povInstanceID)
            .FirstOrDefault();
        // When no controller matches, FirstOrDefault yields a default tuple, so the result is 0,
        // the same as for the first POV.
        return povData.index;
    }

    /// <summary>
    /// 프로젝트 내의 startPov를 저장한다. 
    /// 저장시 지정된 pov와 카메라 각도를 저장함으로 카메라 각도는 스튜디오 전용
    /// </summary>
    /// <returns>저장된 시작 POV 인덱스</returns>
    public int SavedStartPOV(Quaternion? quaternion = null)
    {
        // Uses the POV from the key frame cached by GetCurrentPOVIndex, or the first POV when none
        // is cached. The rotation defaults to the camera's current one.
        var currentPov = currentPovKeyFrame == null
            ? povControllers[FirstStartPOVIndex]
            : currentPovKeyFrame.NextPov ?? currentPovKeyFrame.CurrentPov;
        var currentRotation = quaternion ?? smoothCameraManager.transform.rotation;
        int povInstanceID = currentPov.GetInstanceID();

        studioProject.SetStartPosition(currentPov.name, currentPov.transform.position, currentRotation);

        // A POV that is not in the list gives index 0 from the default tuple, while the start
        // position above still uses that POV.
        int currentPovIndex = povControllers
            .Select((value, index) => (index, value))
            .Where(p => p.value.GetInstanceID() == povInstanceID)
            .FirstOrDefault().index;

        savedStartPovIndex = currentPovIndex;

        return currentPovIndex;
    }

    public void SavedStartPOVPositionAt(int index)
    {
        // index must be within povControllers. The camera's current rotation is stored with the
        // position.
        var currentPov = povControllers[index];
        savedStartPovIndex = index;
        studioProject.SetStartPosition(currentPov.name, currentPov.transform.position, smoothCameraManager.transform.rotation);
    }

    private void MoveSavedFileToHistory(string filePath, string xmlHistoryDirectory, DateTime utcNow)
    {
        string ext = Path.GetExtension(filePath);
        string wName = Path.GetFileNameWithoutExtension(filePath);
        // The timestamp is local time in yyyyMMddHHmmssfffffff, e.g. 202401020304050000000_name.xml,
        // so names sort by time as strings.
        string dateTimeNow = utcNow.ToLocalTime().ToString(historyDateFormat);

        // The name is the timestamp, an underscore, then the original name and extension.
        string fileName = dateTimeNow + "_" + wName + ext;
        string destFileName = Path.Combine(xmlHistoryDirectory, fileName);

        // This two-argument File.Move needs the source to exist and the destination name to be
        // free.
        File.Move(filePath, destFileName);
    }

    private void MoveHistoryToSavedFile(string sourceFilePath, string destFilePath)
    {
        // The current file is deleted first because File.Move does not overwrite an existing
        // destination. With no history copy, as after a failed first save, it is only deleted.
        File.Delete(destFilePath);
        // A null source means no history copy was found, so the file stays deleted.
        if (sourceFilePath == null)
        {
            return;
        }
        // sourceFilePath is a bare file name from GetLatestSavedHistory, resolved inside the
        // history folder next to the destination.
        string source = Path.Combine(Path.Combine(Path.GetDirectoryName(destFilePath), historyDirectoryName), sourceFilePath);
        File.Move(source, destFilePath);
    }

    private void CleanUPHistoryDirectory(string xmlHistoryDirectoryPath, bool recursive, bool isForce = false)
    {
        if (!Directory.Exists(xmlHistoryDirectoryPath))
        {
            return;
        }

        if (isForce)
        {
            Directory.Delete(xmlHistoryDirectoryPath, recursive);
            return;
        }

        // Only top-level files are counted: an empty folder is deleted, and one with files is
        // kept.
        var fileCount = new DirectoryInfo(xmlHistoryDirectoryPath).GetFiles()?.Count() ?? 0;
        if (fileCount <= 0)
        {
            Directory.Delete(xmlHistoryDirectoryPath, recursive);
        }
    }

    private string GetLatestSavedHistory(string sourceFilePath, string xmlHistoryDirectoryPath)
    {
        string ext = Path.GetExtension(sourceFilePath);
        string fileName = Path.GetFileNameWithoutExtension(sourceFilePath);

        if (!Directory.Exists(xmlHistoryDirectoryPath))
        {
            return null;
        }

        // Collects each history file's prefix before its first underscore. The SortedSet drops
        // duplicates, since the three layers of one save share a prefix.
        var dateTimes = new SortedSet<string>();
        var fileInfos = new DirectoryInfo(xmlHistoryDirectoryPath).GetFiles();
        foreach (var file in fileInfos)
        {
            var elem = Path.GetFileNameWithoutExtension(file.Name).Split("_");
            dateTimes.Add(elem[0]);
        }

        DateTime? latestTime = null;

        foreach (var dateTimeStr in dateTimes)
        {
            try
            {
                // TryParseExact does not throw on a bad prefix. It leaves DateTime.MinValue, which
                // never replaces a time that did parse.
                DateTime.TryParseExact(dateTimeStr, historyDateFormat, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out DateTime convertedTime);
                if (latestTime is null)
                {
                    latestTime = convertedTime;
                }
                else if (latestTime < convertedTime)
                {
                    latestTime = convertedTime;
                }
            }
            catch
            {
                continue;
            }
        }

        if (latestTime is null)
        {
            return null;
        }

        // Returns a bare file name, timestamp then underscore then this layer's name and
        // extension, which MoveHistoryToSavedFile resolves in the history folder.
        return latestTime?.ToString(historyDateFormat) + "_" + fileName + ext;
    }

    public void UpdateLoadCount()
    {
        // Called once per finished load; two calls reach LOAD_COUNT.
        loadCount.Value++;
    }

    public async UniTask CheckLoading()
    {
        // Waits until both the map and the prefab have reported loading through UpdateLoadCount,
        // or until the load timeout is reached.
        await UniTask.WaitUntil(() => loadCount.Value >= LOAD_COUNT || Time.timeSinceLevelLoad >= LOAD_TIMEOUT);

        // 로드 Timeout 검출하여 예외처리
        if (loadCount.Value >= LOAD_COUNT && Time.timeSinceLevelLoad < LOAD_TIMEOUT)
        {
            // Success needs both loads reported before the timeout, so reaching the count at or
            // after 600 seconds still counts as failure. Both callbacks are invoked directly, so
            // they must be assigned before this runs.
            OnLoadSuccess();            
        }
        else
        {
            OnLoadFail();
        }      
    }

    public async UniTask<SpacePlusResponse> GetStudioTheme(string placeId, string spotId, string projectId)
    {
        // 이미 publish 했던 프로젝트라면 SpaceId, SpaceName(projectName)으로 필터링
        var themeList = await resourceManager.GetUserMapStudioThemes(placeId, spotId);

        // Same matching as GetSpacePlusList, over the themes listed for the given place and spot.
        return themeList
            .Where(t => t.projectId == projectId)
            .FirstOrDefault();
    }
}
