using UnityEngine;
using UnityEngine.Events;
using TMPro;

/// <summary>
/// 탐색뷰에 대한 뷰입니다. 해당 씬에서는 place를 선택하고 part, spot을 선택할 수 있습니다.
/// </summary>
public class ExploreView : MonoBehaviour
{
    [Header("Parent MonoBehaviour")]

    [SerializeField]
    private RectTransform rect;

    [SerializeField]
    private float defaultSpace;

    [SerializeField]
    private float fullScreenSpace;

    public RectTransform Rect => rect;
    public float DefaultSpace => defaultSpace;
    public float FullScreenSpace => fullScreenSpace;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void ResizeTop(AllSpaceDetailView.SpaceDetailAction spaceDetailAction)
    {
        // Edit uses fullScreenSpace and every other action uses defaultSpace.
        var newTopValue = spaceDetailAction == AllSpaceDetailView.SpaceDetailAction.Edit ? fullScreenSpace : defaultSpace;
        rect.SetTop(newTopValue);
    }

    public void ResizeRight(AllSpaceDetailView.SpaceDetailAction spaceDetailAction)
    {
        var newRightValue = spaceDetailAction == AllSpaceDetailView.SpaceDetailAction.Edit ? fullScreenSpace : defaultSpace;
        rect.SetRight(newRightValue);
    }
}
