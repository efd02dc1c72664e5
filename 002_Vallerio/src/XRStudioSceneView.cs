/*
 * Drives the studio scene's editing screen in Unity by wiring menu, toolbar and panel views to an
 * injected view model and to the scene's state broker. Awake shows a loading popup, hides the
 * point and auto-play panels, hands scene components to the view model and binds every view
 * callback. Start then loads in order: tokens, the asset catalog, the placed-asset layer and the
 * auto-play layer. A load failure switches the loading popup to an error, while a later map-load
 * callback gathers POV controllers and may start the quick guide. Save, save-as and publish all
 * export the project root, the placed-asset layer and the auto-play layer through the view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.ResourceManagement.ResourceLocations;
using Cysharp.Threading.Tasks;
using VallerioUtils;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Vallerio.Passport;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using VallerioXR.Extension;
using UniRx;
using UnityEngine.ResourceManagement.AsyncOperations;
using Debug = UnityEngine.Debug;
using Vallerio.SpaceMaker.Authoring;
using Vallerio.SpaceMaker;
using UnityEngine.Serialization;
using ContentStudio;
using RectTransform = UnityEngine.RectTransform;
using Transform = UnityEngine.Transform;

public class XRStudioSceneView : InjectorBehaviour,
	IQuickGuideTriggerHandler,
	IDragHandler,
	IEndDragHandler,
	IPointerClickHandler
{
	/// <summary>
	/// Explicit interface property holding the guide step event; the private wrapper on the next
	/// line lets this class invoke it without casting to the interface each time.
	/// </summary>
	UnityEvent<int> IQuickGuideTriggerHandler.guideCompleteEvent { get; set; } = new UnityEvent<int>();
	private UnityEvent<int> guideCompleteEvent => (this as IQuickGuideTriggerHandler).guideCompleteEvent;
	
	[SerializeField] 
	Camera mainCamera;
	
	[SerializeField] private NetworkProviderSO networkProviderSO;

	[Header("Importer & Exporter")]
	[SerializeField] private ContentStudioImporter studioImporter;
	[SerializeField] private ContentStudioExporter studioExporter;
	[SerializeField] private SpaceLayer studioProject;
	
	/// <summary>
	/// Root object that selected assets are instantiated under; assigned in LoadPlacedAssets,
	/// either loaded or newly created, and passed to every export.
	/// </summary>
	GameObject placedAssetLayer;
	/// <summary>
	/// Set in LoadAutoPlayLayer; every save and publish path first copies the auto-play view's
	/// frames into it before exporting its game object.
	/// </summary>
	AutoPlayLayer autoPlayLayer;
	
	[Header ("")]
	[SerializeField] private StudioResourceManager resourceManager;
	[SerializeField] private XRStudioSceneEnvSO studioSceneEnvSO;
	[SerializeField] private ToastSO toastSO;
	[SerializeField] private StudioTokenManager studioTokenManager;

	[Header("For SpaceSDK")] 
	[SerializeField] private StudioCameraCanvas studioCameraCanvas;
	[SerializeField] private XRStudioController xrStudioController;
	[SerializeField] private MapEventDispatcher mapEventDispatcher;
	
	[Header("UI")]
	[SerializeField] AssetDecoratorSO assetDecoratorSO;
	[SerializeField] ProgramBarView programBarView;
	[SerializeField] ToolBarView toolBarView;
	[SerializeField] ToolBoxView toolBoxView;
	[SerializeField] PropertyView propertyView;
	[SerializeField] ExplorerView explorerView;
	[SerializeField] UploadProjectView uploadProjectView;
	[SerializeField] GameObject infoPopupViewPrefab;
	[SerializeField] ClosePopupView closePopupView;
	[SerializeField] StudioLoginView loginView;
	[SerializeField] CreateProjectView createProjectView;
	[SerializeField] POVListView povListView;
	[SerializeField] SetStartPointView setStartPointView;
	[SerializeField] MakeAutoPlayView makeAutoPlayView;
	[SerializeField] ResetStartPointPopupView resetStartPointPopupView;
	[SerializeField] GameObject loadingPopupViewPrefab;
	/// <summary>
	/// Instance created by ShowLoadingPopup; the OnLoadSuccess handler destroys its game object,
	/// and OnLoadFail reuses it to show the error text.
	/// </summary>
	LoadingPopupView loadingPopupView;
	
	[Header("Profile")]
	[SerializeField] private LoginButton loginButton;
	
	[Header("Prefab")] 
	[SerializeField] private LoginPopupView loginPopupView;
	
	[Header("Guick Guide")] 
	[SerializeField] QuickGuideSO quickGuideSO;
	[SerializeField] RectTransform worldAreaRT;
	
	[DI(DIScope.Inject, DIComponent.XRStudioScene, null)]
	private XRStudioSceneViewModel viewModel { get; }

	StringBufferSO stringBufferSO => StringBufferSO.Instance;
	StringBufferSO StringBufferSO => StringBufferSO.Instance;
	
	private UniversalStateBroker universalStateBroker => 
		UniversalStateBroker.Instance(
			gameObject
		);

	void Awake()
	{
		// The popup is created before EventBinding runs, so the load handlers bound there find
		// loadingPopupView already set.
		ShowLoadingPopup(transform);
		povListView.gameObject.SetActive(false);
		setStartPointView.gameObject.SetActive(false);
		resetStartPointPopupView.gameObject.SetActive(false);
		makeAutoPlayView.gameObject.SetActive(false);

		Davinci.ClearAllCachedFiles();
		
		assetDecoratorSO.SetMainCamera(mainCamera);
		// The view model receives the scene components here, before Start begins any loading that
		// goes through it.
		viewModel.Awake(
			mapEventDispatcher, 
			resourceManager, 
			studioSceneEnvSO, 
			studioImporter,
			studioExporter,
			mainCamera.GetComponent<SmoothCameraManager>(),
			studioCameraCanvas,
			studioProject
		);
		studioTokenManager.SetConfiguration();
		
		programBarView.OnClickEditMenu = OnClickEditMenu;
		programBarView.OnClickFileMenu = OnClickFileMenu;
		programBarView.OnClickViewMenu = OnClickViewMenu;
		programBarView.OnClickPointMenu = OnClickPointMenu;
		programBarView.OnClickHelpMenu = OnClickHelpMenu;
		programBarView.IsViewOpen = IsViewOpen;
		programBarView.isActivePoint = IsActivePointMenu;
		
		toolBarView.OnClickPublishButton = OnClickPublishButton;
		toolBarView.OnClickSetStartPointButton = OnClickSetStartPointButton;
		toolBarView.OnClickShowMakeAutoPlayView = OnClickShowMakeAutoPlayView;
		
		uploadProjectView.OnClickUploadBtn = OnClickUploadButton;
		// In Publish state the published menu entry and toolbar button are turned off; in every
		// other state both stay enabled.
		var isPublishedMode = studioSceneEnvSO.currentState == XRStudioSceneEnvSO.ProjectState.Publish;
		programBarView.SetActivePublishedMenu(!isPublishedMode);
		toolBarView.SetActivePublishedButton(!isPublishedMode);
		
		// Binding happens in Awake, so OnLoadSuccess and OnLoadFail are set before Start launches
		// SceneAsyncInit, which can invoke them.
		EventBinding();
	}

	void Start()
	{
		// Both tasks are fire-and-forget; this method returns before either finishes, so any work
		// after these lines must not rely on loaded data.
		viewModel.CheckLoading().Forget();
		SceneAsyncInit().Forget();

		if (studioSceneEnvSO.currentState == XRStudioSceneEnvSO.ProjectState.New)
		{
			Instantiate(toastSO.projectCreated, transform);
		}

		// Each panel is registered with this component as its key, so OnDestroy can remove all
		// five observers in one call.
		universalStateBroker
			.IsPlayAnimation
			.AddObserver(this, programBarView.SetViewInteractability);
		universalStateBroker
			.IsPlayAnimation
			.AddObserver(this, toolBarView.SetViewInteractability);
		universalStateBroker
			.IsPlayAnimation
			.AddObserver(this, toolBoxView.SetViewInteractability);
		universalStateBroker
			.IsPlayAnimation
			.AddObserver(this, propertyView.SetViewInteractability);
		universalStateBroker
			.IsPlayAnimation
			.AddObserver(this, explorerView.SetViewInteractability);
	}
    
	void Update()
	{
		// Runs every frame only while the guide is enabled; the W key advances the move step only
		// when the guide sits at index 4.
		if (!quickGuideSO.IsGuideEnabled)
		{
			return;
		}
		
		quickGuideSO.SetDim();
		if (Input.GetKeyDown(KeyCode.W))
		{
			if (quickGuideSO.CurrentIndex != 4)
			{
				return;
			}
			QuickGuideMove();
		}
	}

	private void OnDestroy()
	{
		var ub = universalStateBroker;
		// ReferenceEquals tests for a real null reference, and on null the method returns without
		// touching the broker.
		if (ReferenceEquals(ub, null))
		{
			return;
		}

		ub.IsPlayAnimation.RemoveAllObserver(this);
	}
	
	public void ShowLoadingPopup(Transform parent)
	{
		var loadingPopupViewObject = Instantiate(loadingPopupViewPrefab, parent);
		loadingPopupView = loadingPopupViewObject.GetComponent<LoadingPopupView>();
		// Cancelling the load discards the studio environment and leaves for the deinit scene
		// without waiting for loading to stop.
		loadingPopupView.OnClickCancelBtn = () =>
		{
			viewModel.ResetStudioSceneEnv();
			SceneManager.LoadScene("PlaceSDKDeinitScene");
		};
		loadingPopupView.Config("Loading", null, false);
	}	

	public void AnimationStarted(PovKeyFrame PovKeyFrame)
	{

	}

	public void AnimationFinished(PovKeyFrame PovKeyFrame)
	{
		// The first finished animation also records its POV as the start point; every finished
		// animation then moves the list highlight to the current POV.
		var currentPOVIndex = viewModel.GetCurrentPOVIndex(PovKeyFrame);
		if (viewModel.isSetFirstStartPovIndex == false)
		{
			viewModel.SetFirstStartPovIndex(currentPOVIndex);
			viewModel.SavedStartPOVPositionAt(currentPOVIndex);
            var povListViewIsActive = povListView.gameObject.activeSelf;
            povListView.gameObject.SetActive(true);	// cell 의 하이라이트 처리를 위해 오브젝트 활성화 필요
			povListView.SetStartedPOV(currentPOVIndex); // 강제로 하이라이트 처리
			// Restores the list's earlier active state, so the forced highlight does not leave a
			// hidden list showing.
			povListView.gameObject.SetActive(povListViewIsActive);
		}
		
		povListView.ChangedPOVIndex(currentPOVIndex); // 현재 pov로 하이라이트 변경
	}

	private async UniTask SceneAsyncInit()
	{
		try
		{
			await ViewAsyncinitialization();
			// One of two UpdateLoadCount calls in this class; the other is at the end of
			// CheckMapLoadDone, after the map's POV controllers are set.
			viewModel.UpdateLoadCount();
		}
		catch (Exception e)
		{
			// Any exception thrown by a step in ViewAsyncinitialization lands here, and the steps
			// after the failing one are skipped.
			Debug.LogError($">>> {e}");
			viewModel.OnLoadFail();
		}
	}

	private async UniTask ViewAsyncinitialization()
	{
		// Tokens go to the importer and resource manager before the catalog and layer loads that
		// use those components.
		await SetToken();
		await LoadMapStudioAssets();
		await LoadPlacedAssets();
		await LoadAutoPlayLayer();
	}

	private async UniTask SetToken()
	{
		// Each emission of the login property pushes the current user access token to both
		// consumers; the ?. yields null when no user token exists.
		studioTokenManager
			.UserLoginProperty
			.Subscribe(state =>
			{
				studioImporter.SetUserToken(studioTokenManager.GetUserToken?.accessToken);
				resourceManager.SetUserToken(studioTokenManager.GetUserToken?.accessToken);
		}).AddTo(gameObject);
		
		studioTokenManager.SetStudioConfig(gameObject);
		
		// 비로그인 시 앱 토큰으로 fallback
		var appToken = await studioTokenManager.GetAppToken();
		// If GetAppToken throws, the exception reaches SceneAsyncInit's catch and the load is
		// reported as failed.
		studioImporter.SetAppToken(appToken.access_token);
		resourceManager.SetAppToken(appToken.access_token);
	}

	private async UniTask LoadPlacedAssets()
	{
		// A null result means no layer was loaded, and an empty root is created instead so the
		// rest of the method always has a layer.
		placedAssetLayer = await viewModel.LoadToPlacedAssetAsync(null);
		
		if (placedAssetLayer == null)
		{
			placedAssetLayer = assetDecoratorSO.CreatePlacedAssetLayerRoot();
		}

		if (!placedAssetLayer.activeSelf)
		{
			placedAssetLayer.SetActive(true);
		}

		assetDecoratorSO.PlacedLayerRootComponentDecoration(placedAssetLayer);
		
		// GetComponentsInChildren without its includeInactive argument skips assets on inactive
		// objects, so only active ones are decorated here.
		var placedAssets = placedAssetLayer.GetComponentsInChildren<PlacedAsset>();
		var ignoreExportAssets = placedAssetLayer.transform.GetComponentsInDirectChildren<PlacedAsset>(true);
		foreach (var placedAsset in placedAssets)
		{
			assetDecoratorSO.AssetComponentDecoration(placedAsset.gameObject, null, placedAsset.assetMeta, true);
		}

		// Only the PlacedAssets returned for the layer root's direct children get the
		// export-ignore attachment.
		foreach (var ignored in ignoreExportAssets)
		{
			assetDecoratorSO.AttachExportIgnore(ignored.gameObject);
		}
	}

	private async UniTask LoadMapStudioAssets()
	{
		var platform = AuthoringConstants.GetPlatformName();
		var catalog = await resourceManager.GetAppAddressableAssetMetaByCategory(platform);
		// OnSelectedAsset becomes the toolbox callback, so each catalog pick goes through it.
		toolBoxView.Configuration(catalog, OnSelectedAsset);
	}

	private async UniTask LoadAutoPlayLayer()
	{
		var isPublishedMode = studioSceneEnvSO.currentState == XRStudioSceneEnvSO.ProjectState.Publish;
		
		var autoPlayLayerObject = await viewModel.LoadAutoPlayLayerAsync(null);
		// When nothing is loaded, a new root gets an AutoPlayLayer component so the GetComponent
		// call below finds one.
		if (autoPlayLayerObject == null)
		{
			autoPlayLayerObject = assetDecoratorSO.CreateAutoPlayLayerRoot();
			autoPlayLayerObject.AddComponent<AutoPlayLayer>();
		}

		if (!autoPlayLayerObject.activeSelf)
		{
			autoPlayLayerObject.SetActive(true);
		}

		assetDecoratorSO.AutoPlayLayerRootComponentDecoration(autoPlayLayerObject);
		
		autoPlayLayer = autoPlayLayerObject.GetComponent<AutoPlayLayer>();
		// A null playFrames list is replaced by an empty one, so the view is always configured
		// with a collection.
		makeAutoPlayView.Configuration(
			autoPlayLayer.playFrames ?? new(), 
			isPublishedMode
		);
	}

	private void EventBinding()
	{
		viewModel.OnLoadSuccess = () =>
		{
			Debug.Log($">>> OnLoadComplete");
			Destroy(loadingPopupView.gameObject);
		}; 
		viewModel.OnLoadFail = () =>
		{
			Debug.Log($">>> OnLoadFail");
			loadingPopupView.ConfigError(
				"Error", 
				stringBufferSO.GetBuffer(StringBufferType.Error),
				stringBufferSO.GetBuffer(StringBufferType.Close)
			);
		};
		
		viewModel.OnLoadXRMap = () =>
		{
			CheckMapLoadDone().Forget();
		};
		
		loginButton.LoginViewAction = () =>
		{
			loginView.ShowLoginView();
		};
		
		// OK saves, shows a toast, then resets and leaves the scene; NotSaved leaves without
		// saving; Cancel only hides the popup.
		closePopupView.OnClickButton = async viewState =>
		{
			closePopupView.gameObject.SetActive(false);
			switch (viewState)
			{
				case ClosePopupView.ClosePopupState.OK:
					await SavedProject(studioProject);
					Instantiate(toastSO.save, transform);
					viewModel.ResetStudioSceneEnv();
					SceneManager.LoadScene("PlaceSDKDeinitScene");
					break;
				case ClosePopupView.ClosePopupState.NotSaved:
					viewModel.ResetStudioSceneEnv();
					SceneManager.LoadScene("PlaceSDKDeinitScene");
					break;
				case ClosePopupView.ClosePopupState.Cancel:
					break;
			}
		};
		
		// Adds an animation tracker to the broker's current target, then refreshes its attribute
		// group and the broker's trackers; with the guide on it also reports step 6.
		propertyView.OnAddAnimation = () =>
		{
			var machine = universalStateBroker.TargetMachine;
			var asset = machine.gameObject;
			assetDecoratorSO.AddAnimationTracker(asset);
			machine.GetComponent<AssetAttributeGroup>().OnComponentUpdate();
			universalStateBroker.OnUpdateTrackers(machine);

			if (quickGuideSO.IsGuideEnabled)
			{
				guideCompleteEvent.Invoke(6);
			}
		};

		povListView.OnClickCloseButton = () =>
		{
			toolBarView.ResetStartPointButton();
		};

		povListView.OnSelectedPovController = (pov) =>
		{
			viewModel.CameraWarpToPose(pov);
		};
		
		setStartPointView.OnClickDoneButton = () =>
		{
			var currentIndex = viewModel.SavedStartPOV();
			povListView.SetStartedPOV(currentIndex);
			Instantiate(toastSO.successSetStartPoint, transform);
		};
		
		// The first callback resets the start POV and highlights the returned index; the second
		// only logs a warning.
		resetStartPointPopupView.Configuration(() =>
		{
			var index = viewModel.ResetStartPOV();
			povListView.SetStartedPOV(index);
		}, () =>
		{
			Debug.LogWarning($"==> Not Set Start Point");
		});

		makeAutoPlayView.OnClickCloseButton = () =>
		{
			toolBarView.DidClickShowAutoPlayViewToggleButton();
		};

		// Entering preview also resets the gizmo type; the five editing panels are hidden during
		// preview and shown again afterwards.
		makeAutoPlayView.OnPreview = (isOnPreview) =>
		{
			if(isOnPreview){
				toolBarView.ResetGizmoType();
			}

			programBarView.gameObject.SetActive(!isOnPreview);
			toolBarView.gameObject.SetActive(!isOnPreview);
			propertyView.gameObject.SetActive(!isOnPreview);
			explorerView.gameObject.SetActive(!isOnPreview);
			toolBoxView.gameObject.SetActive(!isOnPreview);
		};

		studioCameraCanvas.OnAnimationStarted = AnimationStarted;
		studioCameraCanvas.OnAnimationFinished = AnimationFinished;
		
		// The guide-end listener is added only if the guide is enabled when this runs during
		// Awake.
		if(quickGuideSO.IsGuideEnabled)
		{
			quickGuideSO.guideEndEvent.AddListener(() =>
			{
				Destroy(worldAreaRT.gameObject);
			});
		}
	}
    
	private async void OnSelectedAsset(AddressableAssetMetaResponse assetMeta)
	{
		// First() throws when resources is empty; only the first resource's catalog is used.
		var catalogUrl = assetMeta.resources.First().catalogUri;
		var locations = await resourceManager.LoadAddressableLocations(catalogUrl);
		var filterLocations = locations.Where(loc => 	loc.ResourceType == typeof(GameObject));
		// A catalog with no GameObject locations adds nothing, and the metadata asset is not
		// loaded.
		if (filterLocations.Count() <= 0)
		{
			return;
		}

		var metaLocation = locations
			.Where(location => location.ResourceType == typeof(AddressableResourceMetaSO))
			.FirstOrDefault();
			
		AddressableResourceMetaSO resourceMeta = null;
		// The metadata asset is optional; without one, null goes to the decorator as resourceMeta.
		if (metaLocation != null)
		{
			resourceMeta = await resourceManager.LoadAddressableAsset<AddressableResourceMetaSO>(
				metaLocation, 
				progress =>
				{
					Debug.Log(progress);
				}
			);
		}

		// Each GameObject location in the catalog becomes a separate placed asset that shares the
		// same metadata and the same catalog entry's id, categories and name.
		foreach (var location in filterLocations)
		{
			var assetObj = await 
				resourceManager.LoadAddressableAsset<GameObject>(
				location, 
				progress => {}
				);
			var instantiateTargetObj = Instantiate(assetObj, placedAssetLayer.transform);
			var placedAssetMeta = new PlacedAssetMeta(
				assetMeta.id, 
				assetMeta.mainCategory, 
				assetMeta.subCategory, 
				assetMeta.name
				);
			var decorationObj = assetDecoratorSO.AssetComponentDecoration(instantiateTargetObj, resourceMeta, placedAssetMeta, false);
			// Newly picked assets get the export-ignore attachment, just as the layer's direct
			// children do in LoadPlacedAssets.
			assetDecoratorSO.AttachExportIgnore(decorationObj);

			assetDecoratorSO.SetPositionAndRotationAsMainCamera(decorationObj, assetMeta);
			// The decorated object's StateMachine is handed to the broker, which owns the
			// instantiate command.
			universalStateBroker.CommandInstantiate(decorationObj.GetComponent<StateMachine>());
			// Guide step 5 is reported for each instantiated object, whether or not the guide is
			// enabled.
			guideCompleteEvent.Invoke(5);
		}
	}

	private async void OnClickFileMenu(ProjectMenus selectedFileMenu)
	{
		switch (selectedFileMenu)
		{
			case ProjectMenus.Save:
				await SavedProject(studioProject);
				Instantiate(toastSO.save, transform);
				break;
			
			case ProjectMenus.SaveAs:
				createProjectView.Show();
				// Assigning, not adding, the create callback means repeated Save As clicks leave
				// only one handler.
				createProjectView.OnClickCreate = projectName =>
				{
					SavedAsProject(studioProject, projectName).Forget();
					createProjectView.Hide();
				};
				break;
			
			case ProjectMenus.Publish:
				OnClickPublishButton();
				break;
			
			case ProjectMenus.Close:
				closePopupView.Config(studioSceneEnvSO.SpaceName);
				closePopupView.gameObject.SetActive(true);
				break;
		}
	}

	private void OnClickEditMenu(EditMenus selectedEditMenu)
	{
		switch (selectedEditMenu)
		{
			case EditMenus.Redo:
				universalStateBroker.CommandRedo();
				break;
			case EditMenus.Undo:
				universalStateBroker.CommandUndo();
				break;
			case EditMenus.Copy:
				universalStateBroker.CommandCopy();
				break;
			case EditMenus.Paste:
				universalStateBroker.CommandPaste();
				break;
			case EditMenus.Delete:
				universalStateBroker.CommandDelete();
				break;
		}
	}
    
	private void OnClickPointMenu(PointMenus selectedViewMenu)
	{
		switch (selectedViewMenu)
		{
			case PointMenus.SetStartPoint:
				toolBarView.DidClickStartPointButton();
				break;
			case PointMenus.CheckCurrentStartPoint:
				povListView.MoveCurrentPOVAt(viewModel.savedStartPovIndex);
				break;
			case PointMenus.Reset:
				// The name shown in the reset popup does not depend on the saved start POV.
				var povNameString = $"Point {1}";
				resetStartPointPopupView.Show(povNameString);
				break;
		}
	}

	private void OnClickViewMenu(ViewMenus selectedViewMenu)
	{
		switch (selectedViewMenu)
		{
			case ViewMenus.Properties:
				propertyView.gameObject.SetActive(!propertyView.gameObject.activeSelf);
				break;
			case ViewMenus.Explorer:
				explorerView.gameObject.SetActive(!explorerView.gameObject.activeSelf);
				break;
			case ViewMenus.Toolbox:
				toolBoxView.gameObject.SetActive(!toolBoxView.gameObject.activeSelf);
				break;
			case ViewMenus.FullScreen:
				// Toggles between borderless full screen at the current display resolution and a
				// 1280 by 720 window.
				if (Screen.fullScreenMode != FullScreenMode.FullScreenWindow)
				{
					Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, FullScreenMode.FullScreenWindow);
				}
				else
				{
					Screen.SetResolution(1280, 720, FullScreenMode.Windowed);
				}
				break;
		}
	}

	private void OnClickHelpMenu(HelpMenus selectedMenu)
	{
		switch (selectedMenu)
		{
			case HelpMenus.Guide:
				Application.OpenURL("https://docs.example/space-maker-introduction");
				break;
			case HelpMenus.ReleaseNote:
				Application.OpenURL("https://docs.example/space-maker-release-note");
				break;
		}
	}
    
	private void OnClickPublishButton()
	{
		// A logged-out user gets a login prompt; on login success the same upload view opens that
		// a logged-in user would see directly.
		if(studioTokenManager.isUserLoggedIn == false)
		{
			var loginPopupViewObject = Instantiate(loginPopupView, transform);
			loginPopupViewObject.ConfigDescText(stringBufferSO.GetBuffer(StringBufferType.PassportLoginRequest));
			loginPopupViewObject.ConfigButtonText(
				stringBufferSO.GetBuffer(StringBufferType.Cancel),
				stringBufferSO.GetBuffer(StringBufferType.Login)
			);

			loginPopupViewObject.OnClickProceedBtn = () =>
			{
				loginView.OnLoginSuccessAction = () =>
				{
					ShowUploadProjectView().Forget();
				}; 
				loginView.ShowLoginView();
			};
			return;
		}
		ShowUploadProjectView().Forget();
	}

	private async UniTask ShowUploadProjectView()
	{
		var projectPreference = studioProject.spaceLayerPreference;
		// A project published before has its theme fetched again: by place and spot when spaceId
		// is empty, otherwise by spaceId, and the response reloads the environment.
		if (projectPreference.publishSpacePlusId != null)
		{
			SpacePlusResponse spacePlusResponse;
			
			if (String.IsNullOrEmpty(projectPreference.spaceId))
			{
				spacePlusResponse = await viewModel
					.GetStudioTheme(
						projectPreference.placeId.ToString(),
						projectPreference.spotId.ToString(),
						projectPreference.publishSpacePlusId
					);
			}
			else
			{
				spacePlusResponse = await viewModel
					.GetSpacePlusList(projectPreference.spaceId, projectPreference.publishSpacePlusId);
			}
			
			studioSceneEnvSO.LoadProject(studioSceneEnvSO.spaceLayerPreference, spacePlusResponse);
		}
            
		uploadProjectView.Show();
		// The view always opens, using the environment's current theme whether or not it was
		// refreshed above.
		uploadProjectView.Init(studioTokenManager.GetUserName, studioSceneEnvSO.projectTheme);
	}
	
	private async void OnClickUploadButton(UserSpaceInfo info)
	{
		// Phase one creates the theme id; if it fails, the result is reported as false before any
		// loading popup appears.
		try
		{
			var themeID = await viewModel.CreateMapStudioTheme(info);
			studioProject.SetPublishedSpacePlusId(themeID);
		}
		catch (Exception e)
		{
			Debug.LogWarning(e);
			uploadProjectView.OnUploadResult.Invoke(false);
			return;
		}
		
		uploadProjectView.ShowLoadingPopup(transform);
		bool isUploadSuccess;
		try
		{
			// Phase two exports and publishes, then fetches the theme again and stores the project
			// in SavedPublish state; any exception reports false.
			await Published(studioProject);
			var projectPreference = studioProject.spaceLayerPreference;

			SpacePlusResponse spacePlusResponse;
			
			if (String.IsNullOrEmpty(projectPreference.spaceId))
			{
				spacePlusResponse = await viewModel
					.GetStudioTheme(
						projectPreference.placeId.ToString(),
						projectPreference.spotId.ToString(),
						projectPreference.publishSpacePlusId
					);
			}
			else
			{
				spacePlusResponse = await viewModel
					.GetSpacePlusList(projectPreference.spaceId, projectPreference.publishSpacePlusId);
			}
			
			studioProject.SetStudioProjectPreference(projectPreference);
			studioSceneEnvSO.LoadTheme(projectPreference, spacePlusResponse, XRStudioSceneEnvSO.ProjectState.SavedPublish);
			isUploadSuccess = true;
		}
		catch (Exception e)
		{
			Debug.LogWarning(e);
			isUploadSuccess = false;
		}
		
		// Hiding and reporting run after both outcomes of phase two, so the loading popup never
		// stays open.
		uploadProjectView.HideLoadingPopup();
		uploadProjectView.OnUploadResult.Invoke(isUploadSuccess);
	}

	private bool IsActivePointMenu(PointMenus menu)
	{
		// Only SetStartPoint reflects a panel's state; CheckCurrentStartPoint, Reset and any other
		// value return false.
		var isActive = false;
		switch (menu)
		{
			case PointMenus.SetStartPoint:
				isActive = setStartPointView.gameObject.activeSelf;
				break;
			case PointMenus.CheckCurrentStartPoint:
			case PointMenus.Reset:
				isActive = false;
				break;
		}
		return isActive;
	}

	private bool IsViewOpen(ViewMenus menu)
	{
		// FullScreen and any other value return false, since only the three panels are checked.
		var isActive = false;
		switch (menu)
		{
			case ViewMenus.Properties:
				isActive = propertyView.gameObject.activeSelf;
				break;
			case ViewMenus.Explorer:
				isActive = explorerView.gameObject.activeSelf;
				break;
			case ViewMenus.Toolbox:
				isActive = toolBoxView.gameObject.activeSelf;
				break;
		}
		return isActive;
	}

	private void OnClickShowMakeAutoPlayView(bool isActiveView)
	{
		makeAutoPlayView.gameObject.SetActive(isActiveView);
	}

	private void OnClickSetStartPointButton(bool isActiveView) 
	{
		// Closing always hides both panels; opening does nothing when the view model has no POV
		// controllers.
		if (isActiveView == false)
		{
			povListView.gameObject.SetActive(isActiveView);
			setStartPointView.gameObject.SetActive(isActiveView);
			return;
		}
		if (!viewModel.hasPOVControllers)
		{
			return;
		}
		setStartPointView.gameObject.SetActive(isActiveView);
		povListView.gameObject.SetActive(isActiveView);
	}

	private async UniTask SavedProject(SpaceLayer studioProject)
	{
		// Saving a project in Publish state first builds a new preference from
		// studioSceneEnvSO.NewGuid(), keeping the start pose and publishSpacePlusId, and loads it
		// into the environment.
		if (studioSceneEnvSO.currentState == XRStudioSceneEnvSO.ProjectState.Publish)
		{
			var currentSpaceLayerPreferencePreference = studioProject.spaceLayerPreference;
			
			SpaceLayerPreference spaceLayerPreference;
			if (String.IsNullOrEmpty(currentSpaceLayerPreferencePreference.spaceId))
			{
				spaceLayerPreference = new (
					currentSpaceLayerPreferencePreference.placeId, 
					currentSpaceLayerPreferencePreference.spotId,
					studioSceneEnvSO.NewGuid(), 
					currentSpaceLayerPreferencePreference.spaceName
				);
			}
			else
			{
				spaceLayerPreference = new (
					currentSpaceLayerPreferencePreference.spaceId, 
					studioSceneEnvSO.NewGuid(), 
					currentSpaceLayerPreferencePreference.spaceName
				);
			}
			
			spaceLayerPreference.SetStartPosition(
				currentSpaceLayerPreferencePreference.startPOVName, 
				currentSpaceLayerPreferencePreference.startPosition, 
				currentSpaceLayerPreferencePreference.startRotation
			);

			spaceLayerPreference.SetPublishSpacePlusId(currentSpaceLayerPreferencePreference.publishSpacePlusId);

			studioSceneEnvSO.LoadProject(spaceLayerPreference, null);
		}

		// In every state the environment's preference is written to the project and the current
		// auto-play frames are stored before export; the final false flag separates a save from
		// Published, which passes true.
		studioProject.SetStudioProjectPreference(studioSceneEnvSO.spaceLayerPreference);
		autoPlayLayer.SetAutoPlayFrames(makeAutoPlayView.GetAutoPlayFrames);
		await viewModel.SavedExportLayer(
			studioProject, 
			studioSceneEnvSO.savedProjectFolderPath, 
			studioProject.gameObject, 
			placedAssetLayer, 
			autoPlayLayer.gameObject, 
			false
		);
	}

	private async UniTask SavedAsProject(SpaceLayer studioProject, string projectName)
	{
		var currentSpaceLayerPreferencePreference = studioProject.spaceLayerPreference;
		
		SpaceLayerPreference spaceLayerPreference;
		if (String.IsNullOrEmpty(currentSpaceLayerPreferencePreference.spaceId))
		{
			spaceLayerPreference = new (
				currentSpaceLayerPreferencePreference.placeId, 
				currentSpaceLayerPreferencePreference.spotId,
				studioSceneEnvSO.NewGuid(), 
				projectName
			);
		}
		else
		{
			spaceLayerPreference = new (
				currentSpaceLayerPreferencePreference.spaceId,
				studioSceneEnvSO.NewGuid(), 
				projectName
			);
		}
		
		spaceLayerPreference.SetStartPosition(
			currentSpaceLayerPreferencePreference.startPOVName, 
			currentSpaceLayerPreferencePreference.startPosition, 
			currentSpaceLayerPreferencePreference.startRotation
		);

		// Unlike SavedProject, a copy made with Save As takes the given name and has its published
		// information cleared.
		spaceLayerPreference.ClearPublishedInfo();
        
		studioSceneEnvSO.LoadProject(spaceLayerPreference, null);
		
		studioProject.SetStudioProjectPreference(studioSceneEnvSO.spaceLayerPreference);
		autoPlayLayer.SetAutoPlayFrames(makeAutoPlayView.GetAutoPlayFrames);
		await viewModel.SavedExportLayer(
			studioProject, 
			studioSceneEnvSO.savedProjectFolderPath, 
			studioProject.gameObject, 
			placedAssetLayer, 
			autoPlayLayer.gameObject, 
			false
		);
	}
	
	private async UniTask Published(SpaceLayer preference)
	{
		// Without a publishSpacePlusId the method logs an error and returns without exporting or
		// publishing.
		if (preference.spaceLayerPreference.publishSpacePlusId == null)
		{
			Debug.LogError($"preference.projectPreference.publishProjectId is null");
			return;
		}

		studioProject.SetStudioProjectPreference(studioSceneEnvSO.spaceLayerPreference);
		autoPlayLayer.SetAutoPlayFrames(makeAutoPlayView.GetAutoPlayFrames);
		await viewModel.SavedExportLayer(
			preference,
			studioSceneEnvSO.savedProjectFolderPath,
			studioProject.gameObject,
			placedAssetLayer,
			autoPlayLayer.gameObject,
			true
		);
		// Waits two seconds between the export and the publish request.
		await UniTask.Delay(2000);
		await viewModel.PublishedProject(preference.spaceLayerPreference.publishSpacePlusId.ToString());
	}
	
	private async UniTask CheckMapLoadDone()
	{
		// Switches to the main thread so the component searches and view calls below run there.
		await UniTask.SwitchToMainThread();
		var povControllers = new List<PovController>();
		// The true argument includes inactive POV controllers in the search.
		xrStudioController.GetComponentsInChildren<PovController>(true, povControllers);
		
		viewModel.SetPOVControllers(povControllers);

		// With no start POV name, the view model is asked to save a start POV with identity
		// rotation before the camera warps to the stored start pose.
		if (string.IsNullOrEmpty(studioProject.spaceLayerPreference?.startPOVName))
		{
			viewModel.SavedStartPOV(Quaternion.identity);
		}
		
		var projectMetaData = studioProject.spaceLayerPreference;
		viewModel.CameraWarpToPose(projectMetaData.startPosition, projectMetaData.startRotation);
		// The list is activated only while it is configured with index 0, then hidden again, the
		// same pattern AnimationFinished uses.
		povListView.gameObject.SetActive(true);
		povListView.Configuration(povControllers, 0);
		povListView.gameObject.SetActive(false);
		viewModel.UpdateLoadCount();
		if (quickGuideSO.IsGuideEnabled)
		{
			// Guide setup order: the trigger is wired first, then the areas are built and handed
			// over, and after one second step 2 is reported.
			InitQuickGuideTrigger();
			SetTargetAreas();
			quickGuideSO.ConfigTargetAreas(guideTargetAreas);
			
			await UniTask.Delay(1000);
			guideCompleteEvent.Invoke(2);
		}
	}
	
	public void InitQuickGuideTrigger()
	{
		quickGuideSO.Clear();
		quickGuideSO.Init(transform);
		// Step indices invoked on guideCompleteEvent are forwarded to the guide asset's
		// indexCompleteEvent.
		guideCompleteEvent.AddListener((i) =>
		{
			quickGuideSO.indexCompleteEvent.Invoke(i);
		});
	}

	public void SetTargetAreas()
	{
		worldAreaRT.gameObject.SetActive(true);
		
		var worldAreaTargetUIs = new List<RectTransform>();
		
		// Foreach over the transform visits direct children only; a child lacking a RectTransform
		// would throw on the cast.
		foreach (RectTransform target in worldAreaRT.transform)
		{
			worldAreaTargetUIs.Add(target);
		}
		
		// Entries are appended, not replaced, and OnEndDrag reads the first entry's first target,
		// so this order must hold.
		guideTargetAreas.Add(new GuideTargetArea(worldAreaTargetUIs)); 		// Index : 0 RotateScreen
		guideTargetAreas.Add(new GuideTargetArea(worldAreaTargetUIs)); 		// Index : 3 DragScreen
		guideTargetAreas.Add(new GuideTargetArea(new List<RectTransform>()
		{ 
			GetAssetInfoCellView(7).GetComponent<RectTransform>() 
		})); 	// Index : 5 SelectToolBar
		guideTargetAreas.Add(new GuideTargetArea(new List<RectTransform> { propertyView.AddPropertiesBtn.GetComponent<RectTransform>() })); 																	// Index : 6 AddProperties
		guideTargetAreas.Add(new GuideTargetArea(null)); 																					// Index : 4 , TouchWorldScreen
	}
	
	public AssetInfoCellView GetAssetInfoCellView(int dataIndex)
	{
		var cellViews= toolBoxView.InventoryView.GetComponentsInChildren<AssetInfoCellView>();
		// Throws IndexOutOfRangeException when the inventory has fewer than dataIndex + 1 cells,
		// for example fewer than eight cells for index 7.
		return cellViews[dataIndex];
	}

	public void OnDrag(PointerEventData eventData)
	{
		if(!quickGuideSO.IsGuideEnabled)
		{
			return;
		}
		// Dragging rotates the camera only at guide index 3 while the guide allows interaction.
		if(quickGuideSO.CurrentIndex != 3)
		{
			return;
		}
		
		if (!quickGuideSO.IsQuickGuideInteractable())
		{
			return;
		}
		
		QuickGuideRotate();
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		if(!quickGuideSO.IsGuideEnabled)
		{
			return;
		}
		if(quickGuideSO.CurrentIndex != 3)
		{
			return;
		}
		
		if (!quickGuideSO.IsQuickGuideInteractable())
		{
			return;
		}

		// Step 3 completes only when the drag ends with the pointer inside the first world-area
		// target.
		var touchCameraRotate = RectTransformUtility.RectangleContainsScreenPoint(guideTargetAreas[0].targetUIs[0], Input.mousePosition);
		if (touchCameraRotate)
		{
			guideCompleteEvent.Invoke(3);
		}
		
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if(!quickGuideSO.IsGuideEnabled)
		{
			return;
		}
		
		// A click advances the guide only at index 4, and, unlike the W key in Update, also needs
		// IsQuickGuideInteractable.
		if(quickGuideSO.CurrentIndex != 4)
		{
			return;
		}
                
		if (!quickGuideSO.IsQuickGuideInteractable())
		{
			return;
		}
		
		QuickGuideMove();
	}
	
	void QuickGuideRotate()
	{
		float invertMoveX = -1f;
		// Yaw turns around world up and pitch around the camera's own x axis, each at twice the
		// mouse axis value, with horizontal motion inverted.
		mainCamera.transform.Rotate(0f, invertMoveX * Input.GetAxis("Mouse X") * 2f, 0f, Space.World);
		mainCamera.transform.Rotate(-invertMoveX * Input.GetAxis("Mouse Y") * 2f, 0f, 0f, Space.Self);

		Vector3 v = mainCamera.transform.eulerAngles;
		// Asin of Sin folds eulerAngles.x from 0 to 360 into -90 to 90; 350 degrees gives -10,
		// then the clamp keeps it between -50 and 60 minus half the field of view, so with a 60
		// degree view 45 becomes 30.
		var angle = Mathf.Asin(Mathf.Sin(v.x * Mathf.PI / 180)) * Mathf.Rad2Deg;
		v.x = Mathf.Clamp(angle, -50f,60f-(mainCamera.fieldOfView/2));
		// Zeroing z removes any roll left by the two separate rotations.
		v.z = 0f; 
		mainCamera.transform.rotation = Quaternion.Euler(v);
	}

	private async void QuickGuideMove()
	{
		var destPOVIndex = 0;
		// Uses the POV controller at list index 1, so at least two controllers must exist; the
		// camera keeps its current rotation.
		var destPov = viewModel.povControllers[destPOVIndex + 1];
		
		viewModel.CameraWarpToPose(destPov.WorldPosition, mainCamera.transform.rotation);
		
		await UniTask.Delay(1000);
		guideCompleteEvent.Invoke(4);
	}

	/// <summary>
	/// Filled by SetTargetAreas and given to the guide asset; the drag-end check reads its first
	/// entry.
	/// </summary>
	[SerializeField] List<GuideTargetArea> guideTargetAreas;
}
