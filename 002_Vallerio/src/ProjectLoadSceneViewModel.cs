/*
 * Sets up the project-selection stage of the studio. It reads saved projects from local folders,
 * fetches the user's published projects and their thumbnail links, and hands a chosen space, new
 * project or theme to the scene environment and the shared scene view model. Awake must run first,
 * because every other path reads the environment, importer, resource manager and token manager it
 * stores. Space lookups read spaces, which only the Production branch of LoadAllPlaceList fills,
 * while the place-based methods read places, which its Development branch fills.
 * waitingToLoadSpaceLayerPreference is cleared by each create or theme-load path and is set only
 * through SetWaitingToLoadSpaceLayerPreference.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Vallerio.SpaceMaker.Authoring;
using VallerioXR.Place;
using Space = VallerioXR.Place.Space;
using UnityEngine;
using ContentStudio;

public class ProjectLoadSceneViewModel : Injector
{
    [DI(DIScope.Singleton)]
    SceneViewModel SceneViewModel { get; }

    [DI(DIScope.Singleton)]
    CustomerRepo CustomerRepo { get; }

    public List<ProjectListViewModel> mapList { get; private set; }
    
    public List<Space> spaces { get; private set; }

    public Space GetSPaceByIndex(int index) => spaces[index];
    /// <summary>
    /// Returns the first space whose spaceId matches, or null when none does.
    /// </summary>
    public Space GetSpaceBySpaceId(string spaceId) => spaces.Where(e => e.spaceId == spaceId).FirstOrDefault();
    
    /// <summary> Studio Temp로 불러와서 Load해야하는 address <see cref="SpaceLayerComponent"/> </summary>
    public SpaceLayerPreference waitingToLoadSpaceLayerPreference { get; private set; }

    /// <summary> New, Saved Space 목록 </summary>
    public List<Vallerio.SpaceMaker.Authoring.SpaceLayerPreference> savedSpaces = new();

    /// <summary>
    /// Maps a published project's projectId to its resolved thumbnail download uri.
    /// FetchMyPublishedSpaceThumbnail fills it in the background and clears it at the start of each
    /// fetch.
    /// </summary>
    public Dictionary<string, string> projectThumbnails = new();

    XRStudioSceneEnvSO studioSceneEnv;
    Vallerio.SpaceMaker.Authoring.ContentStudioImporter sutdioImpoter;
    StudioResourceManager resourceManager;
    StudioTokenManager studioTokenManager;
    /// <summary>
    /// Holds the source for the latest published-project fetch. Each call to GetPublishedSpace
    /// cancels the previous source, so a thumbnail loop still running from an earlier call stops.
    /// </summary>
    CancellationTokenSource getPublishedSpaceToken;

    public List<Vallerio.SpaceMaker.Authoring.SpacePlusResponse> myPublishedProjects = new();
    
    public Action OnInitSuccess;
    public Action OnInitFail;

    private ProjectLoadSceneViewModel()
    {
    }

    ~ProjectLoadSceneViewModel()
    {
    }

#region Initialization
    public void Awake(
        StudioResourceManager resourceManager,
        XRStudioSceneEnvSO studioSceneEnv,
        Vallerio.SpaceMaker.Authoring.ContentStudioImporter sutdioImpoter,
        StudioTokenManager studioTokenManager
        )
    {
        // The environment is initialized before any of its paths are read below.
        studioSceneEnv.Initialization();

        this.studioSceneEnv = studioSceneEnv;
        this.resourceManager = resourceManager;
        this.sutdioImpoter = sutdioImpoter;
        this.studioTokenManager = studioTokenManager;

        // Removes the whole published root folder and its contents, so theme files downloaded in
        // an earlier run are not reused; theme loads download them again.
        if (Directory.Exists(studioSceneEnv.publishedRootDirectoryPath))
        {
            Directory.Delete(studioSceneEnv.publishedRootDirectoryPath, true);
        }
    }

    public async UniTask GetPublishedSpace()
    {
        if (getPublishedSpaceToken == null)
        {
            getPublishedSpaceToken = new CancellationTokenSource();
        }

        // A fresh or still-live source is cancelled and replaced. The thumbnail loop that an
        // earlier call received then sees the cancellation and empties projectThumbnails before it
        // returns.
        if (!getPublishedSpaceToken.IsCancellationRequested)
        {
            getPublishedSpaceToken.Cancel();
            getPublishedSpaceToken = new CancellationTokenSource();
        }

        // The list is emptied before the token check, so a user without a token ends with no
        // published projects.
        myPublishedProjects.Clear();

        if (!studioTokenManager.hasUserToken)
        {
            return;
        }

        var themes = await resourceManager.GetUserSpacePlusBySpaceId(null);

        if (getPublishedSpaceToken.IsCancellationRequested)
        {
            return;
        }
        // A null or empty result leaves myPublishedProjects empty and skips the thumbnail fetch.
        if (themes == null || themes.Count <= 0)
        {
            return;
        }
        // Sorts newest first by parsing publishedAt; a value that DateTime.Parse cannot read
        // throws here. The sorted copy replaces the list, but the thumbnail fetch below still
        // receives the unsorted themes.
        this.myPublishedProjects = themes.OrderByDescending(timeString => DateTime.Parse(timeString.publishedAt)).ToList();

        // Started without awaiting, so this method returns while thumbnails are still resolving
        // and projectThumbnails fills in over time.
        FetchMyPublishedSpaceThumbnail(themes, getPublishedSpaceToken).Forget();
    }

    /// <summary>
    /// Resolves each project's thumbnail uri one at a time and adds each entry as it resolves. A
    /// project whose lookup throws is only logged and gets no entry. When two items share a
    /// projectId, the first one with a thumbnail uri wins, because the key check skips the later
    /// ones.
    /// </summary>
    async UniTask FetchMyPublishedSpaceThumbnail(List<SpacePlusResponse> spaces, CancellationTokenSource token)
    {
        projectThumbnails.Clear();
        foreach (var space in spaces)
        {
            if (token.IsCancellationRequested)
            {
                projectThumbnails.Clear();
                return;
            }

            if (string.IsNullOrEmpty(space.themeThumbnailUri) == false && projectThumbnails.ContainsKey(space.projectId) == false)
            {
                try
                {
                    var resourceDownloadEndline = await resourceManager.GetUserResourceDownloadInfo(space.themeThumbnailUri);
                    // The key is checked again after the await because another fetch writing to
                    // the same dictionary may have added it in the meantime; Add would otherwise
                    // throw on the duplicate key.
                    if (projectThumbnails.ContainsKey(space.projectId) == false)
                        projectThumbnails.Add(space.projectId, resourceDownloadEndline.uri);
                    else
                        projectThumbnails[space.projectId] = resourceDownloadEndline.uri;
                }
                catch (Exception e)
                {
                    Debug.LogWarning(e);
                }
            }
        }
    }
#endregion

#region Load Saved Local Project List
    /// <summary> [EDITABLE] Load Saved Project List </summary>
    /// <remarks>저장된 프로젝트, 업로드 예정 프로젝트들을 로컬 측에서 호출함.</remarks>
    public void LoadSavedProjectPreference()
    {
        // Rebuilt from disk on every call, so projects removed from the saved folder drop out of
        // the list.
        savedSpaces.Clear();
        var userSavedDirectoryPath = studioSceneEnv.savedRootDirectoryPath;
        if (Directory.Exists(userSavedDirectoryPath) == false)
        {
            Directory.CreateDirectory(userSavedDirectoryPath);
        }

        // Each immediate subfolder of the saved root is treated as one project.
        var projects = Directory.GetDirectories(userSavedDirectoryPath);
        if (projects != null && projects.Count() > 0)
        {
            foreach (var p in projects)
            {
                // Null when a folder holds no preference file or the file does not load.
                // Such folders are skipped.
                var projectPreference = LoadLocalSavedStudioProject(p);
                if (projectPreference != null)
                    savedSpaces.Add(projectPreference);
            }
        }

        if(savedSpaces != null && savedSpaces.Count > 0)
        {
            // Newest savedDate first.
            savedSpaces = savedSpaces.OrderByDescending(timeString => timeString.savedDate).ToList();

            var tempDir = studioSceneEnv.tempResourceFolderPath;
            var localSavedIds = savedSpaces.Select(m => m.savedSpaceId).ToList();

            // The environment receives the ids of all saved projects that loaded from disk.
            studioSceneEnv.SetLocalProjectIds(localSavedIds);            

            if(Directory.Exists(tempDir) == false)
                Directory.CreateDirectory (tempDir);

            var tempPaths = Directory.GetDirectories (tempDir).ToList ();
            var localSavedFolderNames = savedSpaces.Select(myProject => (myProject.LocalFolderName)).ToList ();

            if(localSavedFolderNames != null && localSavedFolderNames.Count() > 0)
            {
                // Deletes every temp subfolder whose name matches no saved project's
                // LocalFolderName. Example: with saved projects in folders A and B and a temp
                // folder holding A and C, temp/C is removed and temp/A is kept. When no saved
                // project loads, the outer check skips this step and the temp folder is left
                // untouched.
                var deletedProjects = tempPaths.Where (p => localSavedFolderNames.Contains (System.IO.Path.GetFileName (p)) == false).ToList ();
                deletedProjects.ForEach (p => {
                    Directory.Delete (p, true);
                });
            }
        }
    }

    /// <remarks>
    /// [EDITABLE] Load saved project by .xml
    /// </remarks>
    public SpaceLayerPreference LoadLocalSavedStudioProject(string folderPath)
    {
        // An empty path comes back when the folder has no preference file, and the importer then
        // receives that empty path.
        var projectPreferencePath = GetProejctPreferencePath(folderPath);
        var projectPreference = sutdioImpoter.LoadComponentFromFile<SpaceLayerComponent>(projectPreferencePath);
        // The null-conditional turns a load that yields no component into a null result instead of
        // an exception at this line.
        return projectPreference?.spaceLayerPreference;
    }

    public async UniTask<SpaceLayerPreference> LoadPublishedStudioProject(string resourceDownloadUrl)
    {
        // Downloads the preference XML as data and parses it through the importer; returns null
        // when the parse yields no component.
        var projectPrefernceXml = await resourceManager.GetUserXMLData(resourceDownloadUrl);
        var projectPreference = sutdioImpoter.LoadComponentFromData<SpaceLayerComponent>(projectPrefernceXml);
        return projectPreference?.spaceLayerPreference;
    }
#endregion

#region Create New Project

    public void CreateNewProjectBySpaceId(Space spaceData, string projectName)
    {
        // Cleared so that a preference queued for loading earlier is not applied to the new
        // project.
        waitingToLoadSpaceLayerPreference = null;
        SceneViewModel.CurrentSpace = spaceData;
        // A new guid identifies the project; together with the space id and the name it forms the
        // preference the environment starts from.
        var guid = studioSceneEnv.NewGuid ();

        var newProject = new SpaceLayerPreference(spaceData.spaceId, guid, projectName);
        studioSceneEnv.NewProject(newProject);
    }
#endregion

#region Load Saved Project by .xml
    public void SetWaitingToLoadSpaceLayerPreference(SpaceLayerPreference projectPreference)
    {
        waitingToLoadSpaceLayerPreference = projectPreference;
    }

    /// <summary>
    /// Load Saved File
    /// SpaceStep Start
    /// </summary>
    public async UniTask LoadSavedProjectBySpaceId(SpaceLayerPreference spaceLayer)
    {
        // Null is rejected up front instead of failing later inside the environment.
        if (spaceLayer == null)
            throw new Exception("SpaceLayer is Null");

        var spaceId = spaceLayer.spaceId;
        // Null when spaces holds no matching id, and that null is still assigned as the current
        // space.
        var space = GetSpaceBySpaceId(spaceId);
        {
            SceneViewModel.CurrentSpace = space;
        }
        // Matches the saved project to its published entry by publishSpacePlusId. The result is
        // null when the project was never published or GetPublishedSpace has not filled the list,
        // and LoadProject then receives null.
        var currentTheme = myPublishedProjects.Where(p => p.projectId == spaceLayer.publishSpacePlusId).FirstOrDefault();
        studioSceneEnv.LoadProject(spaceLayer, currentTheme);
    }
#endregion

#region Load XML Theme
    /// <summary> Load XML Theme </summary>
    /// <param name="theme"></param>
    /// <remarks>
    /// Theme을 불러올 때부터 resource downloadUrl을 기반으로 resource를 다운받아 저장해둠
    /// </remarks>
    public async UniTask LoadMyThemeBySpaceId(SpacePlusResponse theme)
    {
        // Theme XML도 데이터를 downloadurl로 줌.
        waitingToLoadSpaceLayerPreference = null;
        // Picks the resource whose original file name equals the layer XML constant; its dataurl
        // is then loaded as the preference.
        var themeXmlDownloadLink = theme.resources.Where(r => r.originalFileName == AuthoringConstants.SpaceLayerXML).FirstOrDefault();
        SpaceLayerPreference projectPreference = await LoadPublishedStudioProject(themeXmlDownloadLink.dataurl);
        var spaceId = projectPreference.spaceId;
        {
            var space = GetSpaceBySpaceId(spaceId);
            SceneViewModel.CurrentSpace = space;
        }

        // A preference without a publish id takes the theme's projectId, so the loaded theme stays
        // linked to its published entry.
        if(string.IsNullOrEmpty(projectPreference.publishSpacePlusId))
            projectPreference.SetPublishSpacePlusId(theme.projectId);

        // The theme is loaded in Publish state before the files below are downloaded.
        studioSceneEnv.LoadTheme(projectPreference, theme, XRStudioSceneEnvSO.ProjectState.Publish);

        // The folder path is read only after LoadTheme has run.
        var themeFolderPath = studioSceneEnv.publisedProjectFolderPath;
        // Regenerate theme's resources from downloaded resources
        if (Directory.Exists(themeFolderPath))
        {
            Directory.Delete(themeFolderPath, true);
        }

        Directory.CreateDirectory(themeFolderPath);

        // Downloads every resource in turn into the emptied folder, the layer XML included. Each
        // await finishes before the next download starts, and one failed download ends the loop.
        foreach (var themeResource in theme.resources)
        {
            await resourceManager.DownloadAndSavedResource(themeResource.dataurl, themeResource.originalFileName, themeFolderPath, false);
        }
    }
#endregion

#region Not Using
    public async UniTask LoadAllPlaceList()
    {
        // Logs the mode at warning level; the mode then picks the source, with Development listing
        // places and Production listing spaces. Any other mode leaves mapList, places and spaces
        // as they were.
        Debug.LogWarning("VersionController.Instance.CurrentMode => " + VersionController.Instance.CurrentMode.ToString());
        switch (VersionController.Instance.CurrentMode)
        {
            case VersionController.Mode.Development:
                this.places = await CustomerRepo.FetchPlaceList();
                if (places.IsEmpty()) throw new Exception("places is Empty");

                mapList = new List<ProjectListViewModel>();
                places.ForEach(place => mapList.Add(new ProjectListViewModel(place, "")));
                break;
            case VersionController.Mode.Production:
                // mapList stays null until the fetch succeeds; an empty result throws and leaves
                // it null.
                mapList = null;
                // Requests the spaces for the current space step, newest createdAt first.
                spaces = await CustomerRepo.FetchSpaceListAll(step: VersionController.Instance.CurrentSpaceStep, sortBy: "createdAt", sortDirection: CustomerRepo.SortDirection.Descending);
                if (spaces.IsEmpty()) throw new Exception("spaces is Empty");
                mapList = new List<ProjectListViewModel>();
                spaces.ForEach(space => mapList.Add(new ProjectListViewModel(space, "")));
                break;
        }
    }


    /// <summary>
    /// Get Spot List.
    /// </summary>
    /// <returns></returns>
    public async UniTask<List<Spot>> LoadSpot(Place place)
    {
        var spotList = await CustomerRepo.FetchSpotList(place.placeId);
        // An empty list throws, so callers can index the first spot without checking the count.
        if (spotList.Count <= 0) throw new Exception("Spot Count is Zero");
        return spotList;
    }

    /// <summary>
    /// Splits an underscore-joined name into three ids. Example: "u1_42_7" gives u1, 42 and 7, and
    /// "a_b_c_d" gives a, b and c with the last part ignored. With fewer than three parts, all
    /// outputs are set to default and an error is logged.
    /// </summary>
    void ProjectNameSplit(string containURI, out string projectUUID, out string placeId, out string spotId)
    {
        var names = containURI.Split('_');
        if (names.Length < 3)
        {
            projectUUID = default;
            placeId = default;
            spotId = default;

            Debug.LogError("ProjectSplitName Failure");
            return;
        }
        projectUUID = names[0];
        placeId = names[1];
        spotId = names[2];
    }

    /// <summary>
    /// Searches only the folder's top level for a file named by the layer XML constant. Returns the
    /// first match, or an empty string when there is none.
    /// </summary>
    string GetProejctPreferencePath(string projectDirectoryName)
    {
        var searchPattern = AuthoringConstants.SpaceLayerXML;
        var paths = Directory.GetFiles(projectDirectoryName, searchPattern, SearchOption.TopDirectoryOnly);

        if(paths == null || paths.Count() <= 0)
        {
            return "";
        }        

        return paths[0];
    }
    #endregion

    #region Not Using
    
    /// <summary> MBBOSET </summary>
    /// <remarks>
    /// Space 정보.
    /// </remarks>
    public List<Place> places { get; private set; }

    /// <summary> MBBOSET </summary>
    /// <remarks>
    /// Map 정보.
    /// </remarks>
    public Place GetPlaceByIndex(int index) => places[index];
    /// <summary>
    /// Returns the first place with the matching id, or null.
    /// </summary>
    public Place GetPlaceByPlaceId(long placeId) => places.Where(e => e.placeId == placeId).FirstOrDefault();

    /// <summary>
    /// Create New Save File
    /// MPOS V1 Start
    /// </summary>
    public void CreateNewProject(Place place, Spot spot, string projectName)
    {
        waitingToLoadSpaceLayerPreference = null;
        // Place and spot are set on the shared view model before the environment starts the
        // project.
        SceneViewModel.CurrentPlace = place;
        SceneViewModel.CurrentSpot = spot;
        var guid = studioSceneEnv.NewGuid ();

        var newProject = new SpaceLayerPreference(place.placeId, spot.id, guid, projectName);
        studioSceneEnv.NewProject(newProject);
    }

    /// <summary>
    /// Load Saved File
    /// MPOS V1 Start
    /// </summary>
    public async UniTask LoadSavedProject(SpaceLayerPreference spaceLayer)
    {
        if (spaceLayer == null)
            throw new Exception("SpaceLayer is Null");

        var placeId = spaceLayer.placeId;
        var place = GetPlaceByPlaceId(placeId);
        {
            var spots = await LoadSpot(place);            
            SceneViewModel.CurrentPlace = place;
            // The place's first spot becomes current; LoadSpot throws on an empty list, so index
            // zero exists here.
            SceneViewModel.CurrentSpot = spots[0];
        }

        // The same published-entry match as in the space-based load, with null passed on when
        // nothing matches.
        var currentTheme = myPublishedProjects.Where(p => p.projectId == spaceLayer.publishSpacePlusId).FirstOrDefault();
        studioSceneEnv.LoadProject(spaceLayer, currentTheme);
    }

    /// <summary> Load XML Theme </summary>
    /// <param name="theme"></param>
    /// <remarks>
    /// Theme을 불러올 때부터 resource downloadUrl을 기반으로 resource를 다운받아 저장해둠
    /// </remarks>
    public async UniTask LoadMyTheme(SpacePlusResponse theme)
    {
        // Theme XML도 데이터를 downloadurl로 줌.
        waitingToLoadSpaceLayerPreference = null;
        // Same flow as LoadMyThemeBySpaceId, except that the preference's placeId selects the
        // place and its first spot instead of a space.
        var themeXmlDownloadLink = theme.resources.Where(r => r.originalFileName == AuthoringConstants.SpaceLayerXML).FirstOrDefault();
        SpaceLayerPreference projectPreference = await LoadPublishedStudioProject(themeXmlDownloadLink.dataurl);
        var placeId = projectPreference.placeId;
        var place = GetPlaceByPlaceId(placeId);
        {
            var spots = await LoadSpot(place);
            SceneViewModel.CurrentPlace = place;
            SceneViewModel.CurrentSpot = spots[0];
        }

        if(string.IsNullOrEmpty(projectPreference.publishSpacePlusId))
            projectPreference.SetPublishSpacePlusId(theme.projectId);

        studioSceneEnv.LoadTheme(projectPreference, theme, XRStudioSceneEnvSO.ProjectState.Publish);

        var themeFolderPath = studioSceneEnv.publisedProjectFolderPath;
        // Regenerate theme's resources from downloaded resources
        if(Directory.Exists(themeFolderPath))
        {
            Directory.Delete(themeFolderPath, true);
        }

        Directory.CreateDirectory (themeFolderPath);

        foreach(var themeResource in theme.resources)
        {
            await resourceManager.DownloadAndSavedResource(themeResource.dataurl, themeResource.originalFileName, themeFolderPath, false);
        }
    }
    #endregion
}
