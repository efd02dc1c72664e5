/*
 * Runs the project-selection scene: it wires list views, section buttons and popups to a
 * scene-scoped view model, gets app and user tokens, loads places and saved or published projects,
 * then hands off to another scene. Awake configures tokens, initializes the view model, binds UI
 * callbacks and shows a loading popup. Start runs an async init whose outcome either destroys that
 * popup or turns it into an error. A login subscription reloads the user's spaces and resumes a
 * saved project that was waiting for login. Each load branches on VersionController mode: Global
 * loads by place and spot, Korea by space id.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Vallerio.Settings;
using Vallerio.SpaceMaker.Authoring;
using VallerioXR.Place;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UniRx;
using ContentStudio;
using RectTransform = UnityEngine.RectTransform;
using Transform = UnityEngine.Transform;

/// <summary>
/// Also acts as the quick guide's trigger handler, raising guide step indices through
/// guideCompleteEvent.
/// </summary>
public class ProjectLoadSceneView : InjectorBehaviour, IQuickGuideTriggerHandler
{
    #region SerializeField
    [SerializeField]
    private StudioResourceManager resourceManager;

    [SerializeField]
    private XRStudioSceneEnvSO studioSceneEnvSO;

    [SerializeField]
    private StudioTokenManager studioTokenManager;

    [SerializeField]
    private NetworkProviderSO networkProviderSO;

    [Header("UI")]
    [SerializeField]
    private SplashView splashViewPrefab;

    [SerializeField]
    private LoginButton loginButton;
    
    [SerializeField]
    private ProjectListView projectListView;
    
    [SerializeField]
    private MyProjectListView myProjectListView;

    [SerializeField]
    private MyProjectListView myPublishedProjectListView;

    [SerializeField]
    private CreateProjectView createProjectView;

    [SerializeField]
    private LoadingPopupView loadingPopupViewPrefab;
    
    [SerializeField]
    private StudioLoginView loginView;

    [SerializeField]
    private LoginPopupView loginPopupViewPrefab;

    [Header("ProjectListButtons")]
    [SerializeField]
    private ProjectListSectionButton showSpotListButton;

    [SerializeField]
    private ProjectListSectionButton showSavedListButton;

    [SerializeField]
    private ProjectListSectionButton showPublishedListButton;

    [SerializeField]
    private ProjectListSectionButton showPoiEditorButton;

    [Header("Importer & Exporter")]
    [SerializeField]
    private ContentStudioImporter studioImporter;

    [SerializeField]
    private GameObject proejctPreferencesPrefab;

    [Header("Guick Guide")]
    [SerializeField]
    private QuickGuideSO quickGuideSO;

    [SerializeField]
    private List<GuideTargetArea> guideTargetAreas;
    #endregion
    #region property

    /// <summary>
    /// Awake calls into this immediately and the class never assigns it, so the DI attribute's
    /// injection must have filled it before Awake runs.
    /// </summary>
    [DI(scope: DIScope.Scene, component: DIComponent.ProjectLoadScene)]
    private ProjectLoadSceneViewModel viewModel { get; }

    /// <summary>
    /// Explicit interface member; the private alias on the next line lets the class raise it
    /// without casting.
    /// </summary>
    UnityEvent<int> IQuickGuideTriggerHandler.guideCompleteEvent { get; set; } = new UnityEvent<int>();
    private UnityEvent<int> guideCompleteEvent => ((IQuickGuideTriggerHandler)this).guideCompleteEvent;

    /// <summary>
    /// Created in ShowLoadingPopup and destroyed on init success or when its cancel button is
    /// pressed.
    /// </summary>
    private LoadingPopupView loadingPopupView;
    /// <summary>
    /// Set only on the app's first run; cleared once initialization has finished loading the lists.
    /// </summary>
    private SplashView splashView;

    private StringBufferSO stringBufferSO => Vallerio.ScriptableSingleton<StringBufferSO>.Instance;
    #endregion

    private void Awake()
    {
        studioTokenManager.SetConfiguration();
        viewModel.Awake(resourceManager, studioSceneEnvSO, studioImporter, studioTokenManager);
        // Binding runs here so OnInitSuccess and OnInitFail are assigned before SceneAsyncInit,
        // started from Start, invokes them.
        Binding();

        // The spot list is the section shown first; the other three buttons start deselected.
        showSavedListButton.DeSelected();
        showPoiEditorButton.DeSelected();
        showPublishedListButton.DeSelected();
        showSpotListButton.Selected();

        // Stays up until SceneAsyncInit succeeds or fails.
        ShowLoadingPopup(transform);

        if (quickGuideSO.IsGuideEnabled)
        {
            InitQuickGuideTrigger();
        }

        // The splash overlay appears only on first run and is dismissed near the end of
        // ViewAsyncinitialization.
        if (studioSceneEnvSO.isAppFirstRun)
        {
            var splash = Instantiate(splashViewPrefab, transform);
            splashView = splash.GetComponent<SplashView>();
        }
    }

    private void Start()
    {
        SceneAsyncInit().Forget();
    }

    private void Update()
    {
        // While the guide is enabled the dim is reapplied every frame.
        if (!quickGuideSO.IsGuideEnabled)
            return;

        quickGuideSO.SetDim();
    }

    /// <summary>
    /// Subscribes to login changes first, then loads the studio config and the app token; a failure
    /// while awaiting the app token propagates to SceneAsyncInit.
    /// </summary>
    private async UniTask SetToken()
    {
        studioTokenManager
            .UserLoginProperty
            .Subscribe(async _ =>
            {
                // GetUserToken may be null, in which case a null access token is passed to both
                // consumers.
                studioImporter.SetUserToken(studioTokenManager.GetUserToken?.accessToken);
                resourceManager.SetUserToken(studioTokenManager.GetUserToken?.accessToken);

                try
                {
                    // After the user token is applied, published spaces and saved preferences are
                    // reloaded so the list views reflect the logged-in user.
                    await viewModel.GetPublishedSpace();
                    viewModel.LoadSavedProjectPreference();

                    UpdateMyProjectListViews();

                    // A pending preference is set when a user clicks a saved project that needs
                    // login; once login succeeds it is loaded and the editor scene opens; in any
                    // other mode the load is skipped but the scene still changes.
                    if (viewModel.waitingToLoadSpaceLayerPreference is not null)
                    {
                        switch (VersionController.Instance.CurrentMode)
                        {
                            case VersionController.Mode.Global:
                                await viewModel.LoadSavedProject(viewModel.waitingToLoadSpaceLayerPreference);
                                break;
                            case VersionController.Mode.Korea:
                                await viewModel.LoadSavedProjectBySpaceId(viewModel.waitingToLoadSpaceLayerPreference);
                                break;
                            default:
                                break;
                        }

                        SceneManager.LoadScene("XRStudioScene");
                    }
                }
                catch (Exception ex)
                {
                    // Subscribe does not await this lambda, so the rethrown exception leaves the
                    // lambda rather than SetToken.
                    Debug.LogError(ex);
                    throw ex;
                }
            }).AddTo(this.gameObject);

        // NOTE : Get Configurations File
        studioTokenManager.SetStudioConfig(this.gameObject);

        // Both the importer and the resource manager receive the same app token.
        var aToken = await studioTokenManager.GetAppToken();
        studioImporter.SetAppToken(aToken.access_token);
        resourceManager.SetAppToken(aToken.access_token);
    }

    /// <summary>
    /// Any exception from token setup or list loading is logged and routed to OnInitFail, which
    /// turns the loading popup into an error dialog.
    /// </summary>
    private async UniTask SceneAsyncInit()
    {
        try
        {
            await SetToken();
            await ViewAsyncinitialization();
            viewModel.OnInitSuccess.Invoke();
        }
        catch (Exception ex)
        {
            Debug.LogError($">>> {ex}");
            viewModel.OnInitFail.Invoke();
        }
    }

    private async UniTask ViewAsyncinitialization()
    {
        // NOTE : should be called AFTER SetToken.
        try
        {
            // Each try block logs and rethrows so SceneAsyncInit still sees the failure and
            // reports it.
            await viewModel.LoadAllPlaceList();
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
            throw ex;
        }

        try
        {
            viewModel.LoadSavedProjectPreference();

            // NOTE : should be called AFTER SetToken.
            await viewModel.GetPublishedSpace();
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
            throw ex;
        }

        // Returns to Unity's main thread before touching views and components.
        await UniTask.SwitchToMainThread();

        UpdateMyProjectListViews();
        // Invoking the button's event runs the merged subscription in Binding, which shows the
        // spot list and fills it from viewModel.mapList.
        showSpotListButton.OnClick.Invoke();

        if (splashView != null)
        {
            splashView.SetDestoryView();
            splashView = null;
        }

        // Guide targets are resolved only now, because SetTargetAreas reads scroller cells that
        // exist only after the spot list has been configured.
        if (quickGuideSO.IsGuideEnabled)
        {
            SetTargetAreas();
            quickGuideSO.ConfigTargetAreas(guideTargetAreas);
            quickGuideSO.ShowFirstGuideView();
        }

        studioSceneEnvSO.UpdateAppFIrstRun();
    }

    /// <summary>
    /// Assigns every UI callback; the click handlers capture the view model and change scenes
    /// directly.
    /// </summary>
    private void Binding()
    {
        viewModel.OnInitSuccess = () =>
        {
            UnityEngine.Object.Destroy(loadingPopupView.gameObject);
        };

        viewModel.OnInitFail = () =>
        {
            loadingPopupView.ConfigError("Error",
                stringBufferSO.GetBuffer(StringBufferType.Error),
                stringBufferSO.GetBuffer(StringBufferType.Close));
        };

        // All four section buttons feed one stream; every click refreshes the saved and published
        // lists before toggling panels. The POI editor button changes no panels or selection and
        // just loads another scene.
        Observable.Merge(
                showSpotListButton.OnClick.AsObservable().Select(_ => showSpotListButton),
                showSavedListButton.OnClick.AsObservable().Select(_ => showSavedListButton),
                showPoiEditorButton.OnClick.AsObservable().Select(_ => showPoiEditorButton),
                showPublishedListButton.OnClick.AsObservable().Select(_ => showPublishedListButton)
            ).Subscribe(button =>
            {
                UpdateMyProjectListViews();

                if (button == showSpotListButton)
                {
                    projectListView.gameObject.SetActive(true);
                    myProjectListView.gameObject.SetActive(false);
                    myPublishedProjectListView.gameObject.SetActive(false);
                    showSpotListButton.Selected();
                    showSavedListButton.DeSelected();
                    showPublishedListButton.DeSelected();

                    projectListView.Configuration(viewModel.mapList);
                }
                if (button == showSavedListButton)
                {
                    projectListView.gameObject.SetActive(false);
                    myProjectListView.gameObject.SetActive(true);
                    myPublishedProjectListView.gameObject.SetActive(false);
                    showSpotListButton.DeSelected();
                    showSavedListButton.Selected();
                    showPublishedListButton.DeSelected();
                }
                if (button == showPublishedListButton)
                {
                    projectListView.gameObject.SetActive(false);
                    myProjectListView.gameObject.SetActive(false);
                    myPublishedProjectListView.gameObject.SetActive(true);
                    showSpotListButton.DeSelected();
                    showSavedListButton.DeSelected();
                    showPublishedListButton.Selected();
                }
                if (button == showPoiEditorButton)
                {
                    SceneManager.LoadScene("POIEditorLogin");
                }
            })
            .AddTo(this.gameObject);

        // Runs on each place click; the create dialog's callbacks are reassigned every time so
        // they capture the place model clicked last.
        projectListView.OnClickProject = model =>
        {
            // A click on the environment's guide space completes guide step 1, which targets the
            // first project button.
            if (model.title == GetSpaceTitle(networkProviderSO.DomainEnvType))
                guideCompleteEvent.Invoke(1);

            createProjectView.Show();
        
            // Switches back to the main thread first because the scene change and view-model calls
            // below touch Unity objects.
            createProjectView.OnClickCreate = async projectName =>
            {
                await UniTask.SwitchToMainThread();

                switch (VersionController.Instance.CurrentMode)
                {
                    case VersionController.Mode.Global:
                        var selectedPlace = model.Place;
                        // Global mode needs a spot, so the first loaded spot is used; a null place
                        // or an empty spot list logs an error and stays in this scene.
                        var spots = await viewModel.LoadSpot(selectedPlace);
                        if (selectedPlace == null || spots.Count <= 0)
                        {
                            Debug.LogError("Please check the Place.");
                            return;
                        }

                        viewModel.CreateNewProject(selectedPlace, spots[0], projectName);
                        break;
                    case VersionController.Mode.Korea:
                        // Korea mode creates the project straight from the model's space without
                        // loading spots.
                        var space = model.space;
                        viewModel.CreateNewProjectBySpaceId(space, projectName);
                        break;
                    default:
                        break;
                }

                SceneManager.LoadScene("XRStudioScene");
            };
        
            // Cancelling rebuilds the scroller so the place list is redrawn.
            createProjectView.OnClickCancel = () =>
            {
                projectListView.ReloadScroller();
            };
        };

        // The login button only opens the login view; the name log is diagnostic.
        loginButton.LoginViewAction = () =>
        {
            loginView.ShowLoginView();
            Debug.Log(loginView.name);
        };

        myProjectListView.OnClickedCell = async (dataIndex) =>
        {
            await UniTask.SwitchToMainThread();

            // dataIndex indexes viewModel.savedSpaces directly, so the list view must have been
            // configured from that same list.
            var item = viewModel.savedSpaces[dataIndex];
            // Stored before the login check so the login subscription in SetToken can resume this
            // project after the user signs in.
            viewModel.SetWaitingToLoadSpaceLayerPreference(item);

            // NOTE : Login Popup
            if (studioTokenManager.isUserLoggedIn == false && item.publishSpacePlusId != null)
            {
                var popup = Instantiate(loginPopupViewPrefab, transform);
                popup.ConfigDescText(stringBufferSO.GetBuffer(StringBufferType.PassportLoginRequest));
                popup.ConfigButtonText(stringBufferSO.GetBuffer(StringBufferType.Cancel),
                    stringBufferSO.GetBuffer(StringBufferType.Login));
                popup.OnClickProceedBtn = () => { loginView.ShowLoginView(); };
                popup.OnClickCancelBtn = () => { viewModel.SetWaitingToLoadSpaceLayerPreference(null); };
            }
            else
            {
                switch (VersionController.Instance.CurrentMode)
                {
                    case VersionController.Mode.Global:
                        await viewModel.LoadSavedProject(item);
                        break;
                    case VersionController.Mode.Korea:
                        await viewModel.LoadSavedProjectBySpaceId(item);
                        break;
                    default:
                        break;
                }

                SceneManager.LoadScene("XRStudioScene");
            }
        };

        myPublishedProjectListView.OnClickedCell = async (dataindex) =>
        {
            await UniTask.SwitchToMainThread();

            // Published projects open by theme rather than as saved projects, again choosing the
            // loader by mode before switching scene.
            var space = viewModel.myPublishedProjects[dataindex];
            switch (VersionController.Instance.CurrentMode)
            {
                case VersionController.Mode.Global:
                    await viewModel.LoadMyTheme(space);
                    break;
                case VersionController.Mode.Korea:
                    await viewModel.LoadMyThemeBySpaceId(space);
                    break;
                default:
                    break;
            }

            SceneManager.LoadScene("XRStudioScene");
        };
    }

    /// <summary>
    /// Both lists share the thumbnail cache; the published list also receives the login state and a
    /// callback that opens the login view.
    /// </summary>
    private void UpdateMyProjectListViews()
    {
        myProjectListView.Configuration(viewModel.savedSpaces, viewModel.projectThumbnails);
        myPublishedProjectListView.Configuration(viewModel.myPublishedProjects, viewModel.projectThumbnails,
            studioTokenManager.UserLoginProperty.Value, loginView.ShowLoginView);
    }

    /// <summary>
    /// The cancel button destroys the popup; OnInitSuccess also destroys it.
    /// </summary>
    public void ShowLoadingPopup(Transform parent)
    {
        loadingPopupView = Instantiate(loadingPopupViewPrefab, parent);

        loadingPopupView.OnClickCancelBtn = () => { Destroy(loadingPopupView.gameObject); };
        loadingPopupView.Config("Loading", null, false);
    }

    public void InitQuickGuideTrigger()
    {
        // Clears earlier guide state before initializing under this transform; then forwards each
        // step index raised here to the guide's own completion event.
        quickGuideSO.Clear();
        quickGuideSO.Init(transform);

        guideCompleteEvent.AddListener((i) => { quickGuideSO.indexCompleteEvent.Invoke(i); });
    }

    /// <summary>
    /// Areas are appended in guide order, so list index matches step index: 0 the welcome dialog
    /// with no target, 1 the first project button, 2 the create dialog's input and button.
    /// </summary>
    public void SetTargetAreas()
    {
        // NOTE : Welcome dialog
        guideTargetAreas.Add(new GuideTargetArea(null));

        // NOTE : Maarlonnire button
        var areaA = new List<RectTransform>();
        // Requires the scroller's first cell to exist, which holds after the spot list has been
        // configured.
        areaA.Add(GetToProjectButton(0).GetComponent<RectTransform>());
        guideTargetAreas.Add(new GuideTargetArea(areaA));

        // NOTE : InputField, Create button on create new project popup
        var areaB = new List<RectTransform>();
        areaB.Add(createProjectView.NameInput.GetComponent<RectTransform>());
        areaB.Add(createProjectView.CreateButton.GetComponent<RectTransform>());
        guideTargetAreas.Add(new GuideTargetArea(areaB));
    }

    /// <summary>
    /// NOTE Each cell of the scroller holds 4 ToProjectButtons.
    /// </summary>
    /// <param name="dataIndex">The index of ToProjectButton in the list</param>
    public ToProjectButton GetToProjectButton(int dataIndex)
    {
        // Cells hold four buttons each: for dataIndex 6, cellIndex is 1 and dataIndexInCell is 6 -
        // 4 = 2, the third button of the second cell.
        int cellIndex = dataIndex / 4;
        int dataIndexInCell = dataIndex - (4 * cellIndex);

        return projectListView.GetCellViewInScroller(cellIndex)
            .GetComponentsInChildren<ToProjectButton>()[
                dataIndexInCell];
    }

    /// <summary>
    /// Release maps to one guide title and Alpha and Beta share another; any other environment type
    /// returns an empty string.
    /// </summary>
    private string GetSpaceTitle(EnvType type)
    {
        switch (type)
        {
            case EnvType.Release:
                return quickGuideSO.MARRONNIRE_TITLE;

            case EnvType.Alpha:
            case EnvType.Beta:
                return quickGuideSO.BUKCHON_TITLE;
        }

        return string.Empty;
    }
}
