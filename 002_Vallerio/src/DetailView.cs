/*
 * Base for the detail pages. It exposes the path bar and title text set in the scene, and
 * SetViewConfig sets the view tag along with the title shown.
 */
using VallerioXR.Place;
using TMPro;
using UnityEngine;

public class DetailView : InjectorBehaviour
{
    [Header("Parent MonoBehaviour")]
    [SerializeField]
    private ProjectPathView projectPathView;

    [SerializeField]
    private TextMeshProUGUI titleText;

    private int viewTag;

    public ProjectPathView ProjectPathView => projectPathView;
    public TextMeshProUGUI TitleText => titleText;
    public int ViewTag => viewTag;

    void Start()
    {

    }

    void Update()
    {

    }

    public void SetViewConfig(int tag, string title)
    {
        viewTag = tag;
        titleText.text = title;
    }
}
