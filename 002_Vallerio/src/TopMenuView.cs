/*
 * Top bar of the space view: it shows the place name and shows the bar area only in Edit. It turns
 * an exit tap into a view model post of Explore, which SpaceView observes to rebuild its layout.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using DG.Tweening;
using VallerioXR.Place;

public class TopMenuView : InjectorBehaviour
{
    [SerializeField]
    private RectTransform rectTf;
    [SerializeField]
    private GameObject barArea;
    [SerializeField]
    private Button exitButton;
    [SerializeField]
    private TextMeshProUGUI placeName;

    public UnityEngine.Events.UnityAction OnTapExitAction;

    [DI(DIScope.GlobalScene)] private SpaceViewModel spaceViewModel { get; }

    void Start()
    {
        Binding();
    }

    private void Binding()
    {
        // The delegate is added as the listener below, so the button keeps this delegate;
        // assigning the field again later does not change what a click does.
        OnTapExitAction = () => {
            spaceViewModel.OnSpaceDetailAction.Post(AllSpaceDetailView.SpaceDetailAction.Explore);
        };

        exitButton.onClick.AddListener(OnTapExitAction);

    }

    public void Configure(string placeName)
    {
        this.placeName.text = placeName;
    }

    public void Init(AllSpaceDetailView.SpaceDetailAction action)
    {
        barArea.gameObject.SetActive(action == AllSpaceDetailView.SpaceDetailAction.Edit);
    }
}
