/*
 * Sets up the studio screen: it creates the side menu entries and detail pages from a resource
 * asset, then wires the view models, repository fetches and buttons together. Start runs in a
 * fixed order. It caches the RectTransforms and the default left offset, creates the views, binds
 * the observers, and only then posts Dashboard as the first selection. The side menu state sets
 * both the menu bar width and the detail panel's left offset. Edit and Explore actions from the
 * space pages resize the detail panel.
 */
using VallerioUtils;
using VallerioXR.Place;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Cysharp.Threading.Tasks;

public class StudioSceneView : InjectorBehaviour
{
    [SerializeField]
    private AddressableLoaderSO addressableLoaderSO;

    [SerializeField]
    private GameObject sideMenuBarViewObject;

    [SerializeField]
    private GameObject detailBackGroundViewObject;

    [SerializeField]
    private DetailViewResoruceSO detailViewResourceSO;

    [Header("-- Side Menu Bar View --")]
    [SerializeField]
    private GameObject logoTMP;

    [SerializeField]
    private GameObject sideMenuVerticalPanel;

    [SerializeField]
    private Button sideMenuBarHiddenButton;

    [SerializeField]
    private Button showUserInformationButton;

    /// <summary>
    /// The left offset the detail panel goes back to after a non-Edit action. It is kept equal to
    /// the current side menu width.
    /// </summary>
    private float detailBackgroundDefaultLeftSpace;

    private RectTransform sideMenuBarRT;

    private RectTransform detailBackgroundRT;

    [DI(scope: DIScope.Studio, component: DIComponent.StudioScene)]
    // ViewModel Properties
    private StudioSceneViewModel studioScnenViewModel { get; }

    [DI(scope: DIScope.Studio, component: DIComponent.StudioScene)]
    // ViewModel Properties
    private SpaceViewModel spaceViewModel { get; }

    [DI(DIScope.Singleton)]
    private CustomerRepo customerRepo { get; }

    private void Awake()
    {
        
    }

    void Start()
    {
        GetComponent();

        // Each menu entry created is bound to the view model's menu state and selection events.
        detailViewResourceSO.InstantiateSideMenuViews(sideMenuVerticalPanel.transform, true)
            .ForEach(v => v.EventBinding(studioScnenViewModel.OnChangedSideMenuState, studioScnenViewModel.OnSelectedSideMenu));
        // Detail pages are created inside the detail panel, whose RectTransform GetComponent
        // cached above.
        detailViewResourceSO.InstantiateDetailViews(detailBackgroundRT);

        EventBinding();
        ActionEventBinding();

        // Posted after the binding above, so its observers are already registered for the first
        // selection.
        studioScnenViewModel.OnSelectedSideMenu.Post(DetailViewResource.ViewType.Dashboard);
    }

    private void OnDestroy()
    {
        RemoveAllListeners();
    }

    private void ResizeRectTf(AllSpaceDetailView.SpaceDetailAction spaceDetailAction)
    {
        // Edit widens the detail panel to the left edge; any other action restores the offset
        // that follows the current menu width.
        float left = spaceDetailAction == AllSpaceDetailView.SpaceDetailAction.Edit ? 0 : detailBackgroundDefaultLeftSpace;
        detailBackgroundRT.SetLeft(left);
        // Moving the panel to the last sibling draws it above the side menu, which matters once
        // Edit stretches it to the left edge.
        detailBackGroundViewObject.transform.SetAsLastSibling();
    }

    private void GetComponent()
    {
        sideMenuBarRT = sideMenuBarViewObject.GetComponent<RectTransform>();
        detailBackgroundRT = detailBackGroundViewObject.GetComponent<RectTransform>();
        // The offset captured at startup is the initial non-edit left margin.
        detailBackgroundDefaultLeftSpace = detailBackgroundRT.offsetMin.x;
    }

    private void EventBinding()
    {
        studioScnenViewModel.OnChangedSideMenuState.AddObserver(this, sideMenuViewModel =>
        {
            RectTransform rt = sideMenuBarRT;
            bool condition = sideMenuViewModel.CurrentState == SideMenuModel.State.Close;

            // Uses min width when Close and max width in any other state. The logo shows only when
            // the menu is not closed.
            float width = condition ? sideMenuViewModel.minWidht : sideMenuViewModel.maxWidht;
            logoTMP.SetActive(!condition);

            rt.sizeDelta = new Vector2(width, rt.sizeDelta.y);
        });

        studioScnenViewModel.OnChangedSideMenuState.AddObserver(this, sideMenuModel =>
        {
            // Starts at min width, so a state other than Open or Close leaves the panel at the
            // narrow offset.
            float width = sideMenuModel.minWidht;
            switch (sideMenuModel.CurrentState)
            {
                case SideMenuModel.State.Open: width = sideMenuModel.maxWidht; break;
                case SideMenuModel.State.Close: width = sideMenuModel.minWidht; break;
            }

            detailBackgroundRT.offsetMin = new Vector2(width, detailBackgroundRT.offsetMin.y);
            // Saving the width here keeps a later non-Edit resize lined up with the menu bar.
            detailBackgroundDefaultLeftSpace = width;
        });

        studioScnenViewModel.OnChangedDertailViewTypes.AddObserver(this, (oldViewType, newViewType) =>
        {
            detailViewResourceSO.SelectedSideMenu(oldViewType, newViewType);
        });

        studioScnenViewModel.OnSelectedSideMenu.AddObserver(this, async viewType =>
        {
            // The place list is fetched again each time AllSpace is selected, and it is handed to
            // the page only after the await completes.
            if (viewType == DetailViewResource.ViewType.AllSpace)
                detailViewResourceSO.allSpaceDetailView.SetPlaces(await customerRepo.FetchPlaceList());
        });

        studioScnenViewModel.OnSpaceDetailAction.AddObserver(this, action =>
        {
            ResizeRectTf(action);
        });

        // An Edit or Explore tap posts on both AllSpaceDetailView's event and the space view
        // model. Both are forwarded to the same studio event, so ResizeRectTf runs for each.
        spaceViewModel.OnSpaceDetailAction.AddObserver(this, action =>
        {
            studioScnenViewModel.OnSpaceDetailAction.Post(action);
        });
    }

    private void ActionEventBinding()
    {
        sideMenuBarHiddenButton.onClick.AddListener(studioScnenViewModel.FlipTheSideMenuState);
        showUserInformationButton.onClick.AddListener(studioScnenViewModel.ShowUserInformation);

        detailViewResourceSO.allSpaceDetailView.OnSpaceDetailAction.AddObserver(this, action =>
        {
            studioScnenViewModel.OnSpaceDetailAction.Post(action);
        });

        detailViewResourceSO.allSpaceDetailView.OnSelectedPlace.AddObserver(this, async place =>
        {
            // The place is passed for both parameters. Its spots are fetched by placeId before the
            // panel opens.
            detailViewResourceSO.allSpaceDetailView.SetSpotResource(place, place, await customerRepo.FetchSpotList(place.placeId));
        });
    }

    private void RemoveAllListeners()
    {
        sideMenuBarHiddenButton.onClick.RemoveAllListeners();
        studioScnenViewModel.OnChangedSideMenuState.RemoveAllObserver(this);
        studioScnenViewModel.OnSelectedSideMenu.RemoveAllObserver(this);
        studioScnenViewModel.OnSpaceDetailAction.RemoveAllObserver(this);
        showUserInformationButton.onClick.RemoveAllListeners();
        spaceViewModel.OnSpaceDetailAction.RemoveAllObserver(this);
        detailViewResourceSO.allSpaceDetailView.OnSpaceDetailAction.RemoveAllObserver(this);
        detailViewResourceSO.allSpaceDetailView.OnSelectedPlace.RemoveAllObserver(this);
    }
}
