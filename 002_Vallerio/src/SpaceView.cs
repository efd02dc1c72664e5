using VallerioUtils;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using VallerioXR.Place;

/// <summary>
/// AllSpaceDetailScene의 탐색 및 편집 Activity의 상위 뷰입니다.
/// 상위에서는 코드의 연계성을 위해 하위 뷰의 정보를 참조하고 있으며, 
/// 공간 정보를 클릭해 입장했을 때 및 층선택, 편집, 종료 버튼 이벤트가 발생했을 때의 처리를 담당합니다.
/// </summary>
public class SpaceView : InjectorBehaviour
{
    [SerializeField]
    private TopMenuView topMenuView;
    [SerializeField]
    private RightSideMenuView rightSideMenuView;
    [SerializeField]
    private BottomMenuView bottomMenuView;
    [SerializeField]
    private SlidePanelView slidePanelView;
    [SerializeField]
    private EditOptionsView editOptionsView;

    internal readonly Event<AllSpaceDetailView.SpaceDetailAction> OnSpaceDetailAction;
    internal readonly Event<int> OnFloorSelectionAction;

    private AllSpaceDetailView.SpaceDetailAction spaceDetailAction;
    private EditItemSO currentEditItemSO;
    private CustomizableItemCreator currentCreator;
    private ICustomizableItem currentItem;

    [DI(DIScope.GlobalScene)] private SpaceViewModel spaceViewModel { get; }

    // The actions are observed from Awake: the click that first shows the space view posts its first action, a frame
    // before Start.
    void Awake()
    {
        spaceViewModel.OnSpaceDetailAction.AddObserver(this, (spaceDetailAction) => {
            // The views are reset first, so the slide panel and options are hidden before the
            // layout is resized.
            InitializeView(spaceDetailAction);

            ResizeRectTf(spaceDetailAction);
            // The bottom bar uses the side menu width only; the slide panel width is added once an
            // edit item is picked.
            bottomMenuView.RearrangeRectTf(spaceDetailAction, rightSideMenuView.Width);
        });
    }

    // Start is called before the first frame update
    /// <summary>
    /// LiveEvent의 구독을 실시합니다.
    /// </summary>
    void Start()
    {
        Binding();
    }

    void OnDestroy()
    {
        // OnEditItemSOAction observers added in Binding are removed here as well.
        spaceViewModel.OnEditItemSOAction.RemoveAllObserver(this);
        spaceViewModel.OnSpaceDetailAction.RemoveAllObserver(this);
        spaceViewModel.OnChangePlayState.RemoveAllObserver(this);
    }

    /// <summary>
    /// 뷰 내 각각의 View, ViewModel의 이벤트를 구독하고 리스너를 추가합니다.
    /// </summary>
    private void Binding()
    {
        spaceViewModel.OnChangePlayState.AddObserver(this, (playStateItem) => {

            if (playStateItem == null) return;

            switch (playStateItem.playState)
            {
                case PlayStateItem.PlayState.Floor:
                case PlayStateItem.PlayState.Walk:
                case PlayStateItem.PlayState.Watch:
                case PlayStateItem.PlayState.Picture:
                    Debug.Log(string.Format("spaceViewModel.OnChangePlayState: {0}", playStateItem.playState));
                    break;
            }
        });

        // Side menu clicks go through the view model, so any other poster of OnEditItemSOAction
        // takes the same path.
        foreach (var button in rightSideMenuView.SideMenuButtons)
        {
            button.OnClickButton.AddObserver(this, (editItemSO) =>
            {
                spaceViewModel.OnEditItemSOAction.Post(editItemSO);
            });
        }

        spaceViewModel.OnEditItemSOAction.AddObserver(this, (editItemSO) =>
        {
            if (editItemSO == null) return;

            // The combined width of side menu and slide panel keeps the bar clear of both panels.
            bottomMenuView.RearrangeRectTf(editItemSO.type, rightSideMenuView.Width + slidePanelView.Width);

            slidePanelView.Init(editItemSO);
            editOptionsView.Init(editItemSO.type);
            editOptionsView.RearrangeRectTf(rightSideMenuView.Width + slidePanelView.Width);

            currentCreator = spaceViewModel.CreateCustomizableItemCreator(editItemSO.type);
            // The item is recorded even when no creator exists, so currentEditItemSO can be set
            // while currentItem holds an earlier value.
            currentEditItemSO = editItemSO;
            // Memo, Measure and None return no creator, so no item UI is built for them.
            if (currentCreator == null) return;
            currentItem = currentCreator.CreateItem(currentEditItemSO);
            // The item's UI is parented under the slide panel and the edit options view.
            currentItem.CreateUI(slidePanelView.transform, editOptionsView.transform);
        });
    }

    public void Configure(string titleText)
    {
        this.topMenuView.Configure(titleText);
    }

    /// <summary>
    /// 초기화면을 구성합니다.
    /// 최초진입 시선행작업이 필요한 뷰나 버튼, 기능, 색상값을 재초기화합니다.
    /// </summary>
    /// <param name="action">현재의 SpaceDetailAction</param>
    public void InitializeView(AllSpaceDetailView.SpaceDetailAction action)
    {
        topMenuView.Init(action);
        rightSideMenuView.Init(action);

        // Both edit panels start hidden on each action change until an edit item is chosen.
        slidePanelView.gameObject.SetActive(false);
        editOptionsView.gameObject.SetActive(false);
    }

    /// <summary>
    /// 탐색, 편집모드의 SpaceView의 Scale을 재배치 합니다.
    /// 탐색 모드의 Canvas의 경우 Left Top에, 편집 모드의 Canvas의 경우 Left, Top, Right에 Stretch 되어야 합니다.
    /// </summary>
    /// <param name="spaceDetailAction">현재의 SpaceDetailAction</param>
    public void ResizeRectTf(AllSpaceDetailView.SpaceDetailAction spaceDetailAction)
    {
        // Edit shows at full scale, and Explore or None at half scale.
        var newScaleValue = spaceDetailAction == AllSpaceDetailView.SpaceDetailAction.Edit ? 1.0f : 0.5f;
        GetComponent<RectTransform>().localScale = Vector3.one * newScaleValue;
    }
}
