/*
 * Relays clicks from the bottom menu's buttons into the shared SpaceViewModel and moves the menu's
 * right edge when panels open on the right. In Start, Binding finds the view-type, floor and edit
 * buttons under perspectiveGroup and editGroup. It forwards each button event to the matching view
 * model event, which this view also observes and for now only logs. SpaceView calls the
 * RearrangeRectTf overloads with the width of the panels on the right.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using DG.Tweening;
using UniRx;
using VallerioXR.Place;

/// <summary>
/// 관광객/큐레이터가 사용하는 BottomMenuView입니다.
/// </summary>
public class BottomMenuView : InjectorBehaviour
{
    [SerializeField]
    private GameObject perspectiveGroup;
    [SerializeField]
    private GameObject editGroup;

    /// <summary>
    /// Cached in Awake; both RearrangeRectTf overloads depend on it.
    /// </summary>
    private RectTransform rectTf;

    [DI(DIScope.Singleton)] private SceneViewModel SceneViewModel { get; }
    [DI(DIScope.GlobalScene)] private SpaceViewModel spaceViewModel { get; }

    void Awake()
    {
        rectTf = GetComponent<RectTransform>();
    }

    void Start()
    {
        Binding();
    }

    private void Binding()
    {
        spaceViewModel.OnChangePlayState.AddObserver(this, (playState) =>
        {
            Debug.Log(string.Format("Corresponding camera behaviour here: {0}", playState));
        });

        // GetComponentsInChildren without includeInactive finds only active objects, so buttons
        // that are inactive at Start are never bound.
        var viewTypeButtons = perspectiveGroup.GetComponentsInChildren<ViewTypeButton>();
        foreach (var button in viewTypeButtons)
        {
            button.OnChangePlayState.AddObserver(this, (playStateItem) =>
            {
                // The button's own event becomes a view model post, which reaches the logger above
                // and SpaceView's play-state observer.
                spaceViewModel.OnChangePlayState.Post(playStateItem);
            });
        }

        spaceViewModel.OnChangeFloor.AddObserver(this, (floorIndex) =>
        {
            Debug.Log(string.Format("Corresponding Camera Behavoir here: {0}", floorIndex));
        });

        FloorSelectionButton floorSelectionButton = perspectiveGroup.GetComponentInChildren<FloorSelectionButton>();
        floorSelectionButton.OnChangeFloor.AddObserver(this, (floorIndex) =>
        {
            spaceViewModel.OnChangeFloor.Post(floorIndex);
        });

        spaceViewModel.OnSelectEditItem.AddObserver(this, (editItem) =>
        {
            Debug.Log(string.Format("Corresponding edit behaviour here: {0}", editItem));
        });

        var editButtons = editGroup.GetComponentsInChildren<EditBotton>();
        foreach (var button in editButtons) {
            // Declared inside the loop, so each button's closure gets its own counter: the log
            // counts clicks of that one button, not of all edit buttons.
            int cnt = 0;
            button.OnClickEditItem.AddObserver(this, (editItem) =>
            {
                // Null items are dropped before they are counted or posted.
                if (editItem == null) return;

                cnt++;
                Debug.Log(string.Format("BottomMenuView Binding: {0}", cnt));

                spaceViewModel.OnSelectEditItem.Post(editItem);
            });
        }
    }

    /// <summary>
    /// BottomMenuView의 RectTransform을 재배치합니다.
    /// </summary>
    public void RearrangeRectTf(AllSpaceDetailView.SpaceDetailAction action, float rightWidth)
    {
        // Only Edit leaves room on the right: with rightWidth 300, Edit gives SetRight(300) and
        // any other action gives 0.
        rectTf.SetRight(action == AllSpaceDetailView.SpaceDetailAction.Edit ? rightWidth : 0f);
    }

    /// <summary>
    /// BottomMenuView의 RectTransform을 재배치합니다.
    /// </summary>
    public void RearrangeRectTf(EditType editType, float rightWidth = 0f)
    {
        // Any EditType but None keeps rightWidth clear; None resets the edge to 0, as does leaving
        // out rightWidth.
        rectTf.SetRight(editType != EditType.None ? rightWidth : 0f);
    }
}
