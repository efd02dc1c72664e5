/*
 * The nested panel for one space: it shows the space's title, adds itself to the path bar and
 * offers Edit and Explore. The owner must set OnTapEditButton and OnTapExploreButton before Start,
 * because Binding adds whatever those fields hold at that moment as listeners. While the panel is
 * enabled, a tap on path index 0 clears the bar and hides the panel. ShowSpaceView hides Explore
 * and opens the space view under the current title.
 */
using System.Collections.Generic;
using VallerioUtils;
using RuntimeInspectorNamespace;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SpaceDetailView : DetailView
{
    [Header("Child MonoBehaviour")]
    [SerializeField]
    private Button editButton;

    [SerializeField]
    private Button exploreButton;

    [SerializeField]
    private TMP_Text thumbnailTitle;

    [SerializeField]
    private SpaceView spaceView;

    public UnityAction OnTapEditButton = null;
    public UnityAction OnTapExploreButton = null;


    private void OnEnable()
    {
        // Explore is shown again each time the panel is enabled, undoing ShowSpaceView.
        exploreButton.gameObject.SetActive(true);
        ProjectPathView.OnTapPathButton.AddObserver(this, index =>
        {
            if (index == null) return;

            if (index == 0)
            {
                ProjectPathView.ClearProjectPathView();
                gameObject.SetActive(false);
            }
        });
    }

    private void OnDisable()
    {
        ProjectPathView.OnTapPathButton.RemoveAllObserver(this);
    }

    void Start()
    {
        Binding();
    }


    void Update()
    {

    }

    public void Configuration(int tag, string title, List<DetailView> superViews)
    {
        superViews.Add(this);
        // The tag is the view's position in the list, so with only the parent ahead of it this
        // view gets 1.
        SetViewConfig(superViews.Count - 1, title);
        ProjectPathView.Configuraion(superViews, tag);
        SetThumbnail(title);
    }

    public void SetThumbnail(string title)
    {
        thumbnailTitle.text = title;
    }

    private void Binding()
    {
        editButton.onClick.AddListener(OnTapEditButton);
        exploreButton.onClick.AddListener(OnTapExploreButton);
    }

    public void ShowSpaceView()
    {
        exploreButton.gameObject.SetActive(false);
        spaceView.gameObject.SetActive(true);
        spaceView.Configure(TitleText.text);
    }
}
