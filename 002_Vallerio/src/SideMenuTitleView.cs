/*
 * One entry in the side menu. Configuration copies a resource's tag, title and icon into the view.
 * EventBinding shows the title text only while the menu state is Open, and makes a tap send the
 * resource's view type. OnDestroy reads the stored event, so EventBinding must have run before the
 * object is destroyed.
 */
using VallerioUtils;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using static DetailViewResource;

public class SideMenuTitleView : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI titleText;

    [SerializeField]
    private Image titleImage;

    [SerializeField]
    private Button viewButton;

    private int viewIndex;

    public int ViewIndex => viewIndex;

    private DetailViewResource detailViewResource;

    private Event<SideMenuModel> currentState;

    internal void Configuration(DetailViewResource detailViewResource)
    {
        this.detailViewResource = detailViewResource;
        viewIndex = detailViewResource.tag;
        titleText.text = detailViewResource.title;
        titleImage.sprite = detailViewResource.titileImage;
    }

    internal void EventBinding(Event<SideMenuModel> currentState, Event<ViewType> OnTapMenuView)
    {
        currentState.AddObserver(this, sideMenuViewModel =>
        {
            titleText.gameObject.SetActive(sideMenuViewModel.CurrentState == SideMenuModel.State.Open);
        });

        viewButton.onClick.AddListener(() => OnTapMenuView.DirectInvoke(detailViewResource.type));
        this.currentState = currentState;
    }

    private void OnDestroy()
    {
        currentState.RemoveAllObserver(this);
    }
}
