using UnityEngine;
using VallerioXR.Place;

/// <summary>
/// 태그, 메모, 측정 타입(편집타입) 버튼 선택 시 나타나는 편집모드의 좌측 슬라이드 패널입니다.
/// 선택된 버튼 타입에 맞게 UI가 변화합니다.
/// </summary>
public class SlidePanelView : MonoBehaviour
{
    [SerializeField]
    private SlideViewResourceSO slideViewResourceSO;

    private float width;
    public float Width => width;

    private EditItemSO editItemSO;

    private GameObject listSlideObj;
    private GameObject editSlideObj;

    public GameObject ListSlideObj => listSlideObj;
    public GameObject EditSlideObj => editSlideObj;

    private void Awake()
    {
        // Read once in Awake; SpaceView adds it to the side menu width for layout offsets.
        width = GetComponent<RectTransform>().rect.width;
    }

    /// <summary>
    /// 슬라이드 패널이 버튼 선택시 나타날지 미리 결정하기 위해 슬라이드 패널 초기화 처리를 진행
    /// </summary>
    /// <param name="editItemSO">기능 타입이 있는 SO</param>
    public void Init(EditItemSO editItemSO)
    {
        // The panel stays hidden when the item has type None.
        this.gameObject.SetActive(editItemSO.type != EditType.None);
    }

    // Unity 이벤트
    public readonly UnityEngine.Event OnClickCancelButtonEvent = new UnityEngine.Event();
    public readonly UnityEngine.Event OnClickSaveButtonEvent = new UnityEngine.Event();
}
