using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using VallerioXR.Place;

/// <summary>
/// 선택된 편집타입 버튼 선택 시 나타나는 편집 옵션창 입니다.
/// </summary>
public class EditOptionsView : MonoBehaviour
{
    [SerializeField]
    private Button addButton;
    [SerializeField]
    private Button editButton;
    [SerializeField]
    private Button deleteButton;

    private RectTransform rectTf;

    /// <summary>
    /// True means the next press adds; the flag flips on every press.
    /// </summary>
    private bool isAdd = true;

    [SerializeField]
    private float rotDuration = 0.4f;


    public Button AddButton => addButton;
    public Button EditButton => editButton;
    public Button DeleteButton => deleteButton;

    public Subject<bool> OnClickAddButtonSubject = new Subject<bool>();


    void Awake()
    {
        rectTf = GetComponent<RectTransform>();
    }

    void Start()
    {
        Binding();
    }

    /// <summary>
    /// 편집옵션창이 우측의 사이드 메뉴창도 나타나기에 이들의 길이만큼 조정해 RectTransform로 재배치 합니다.
    /// </summary>
    public void RearrangeRectTf(float rightWidth)
    {
        // rightWidth is the side menu width plus the slide panel width, so the options sit left of
        // both.
        rectTf.SetRight(rightWidth);
    }

    /// <summary>
    /// 편집옵션창을 선택된 Type에 따라 초기화 합니다.
    /// </summary>
    /// <param name="type">편집 아이콘의 EditType</param>
    public void Init(EditType type)
    {
        // Activated even for Tag, which keeps whatever button visibility it had before.
        gameObject.SetActive(true);

        switch (type)
        {
            case EditType.Memo:
                addButton.gameObject.SetActive(true);
                editButton.gameObject.SetActive(false);
                deleteButton.gameObject.SetActive(false);
                break;

            case EditType.Measure:
                addButton.gameObject.SetActive(true);
                editButton.gameObject.SetActive(false);
                deleteButton.gameObject.SetActive(true);
                break;

            case EditType.Tag:
                break;

            default:
                break;
        }
    }

    private void Binding()
    {
        // The current isAdd is sent before toggling, so the first press reports true and the
        // second false.
        addButton.onClick.AddListener(() => {
            OnClickAddButtonSubject.OnNext(isAdd);
            ToggleAddButtonState();
        });
    }

    /// <summary>
    /// 추가 버튼의 상태를 변경합니다.
    /// </summary> 
    public void ToggleAddButtonState()
    {
        // Add shows as rotated 45° (for example, a plus turned into an ×) while in the non-add
        // state, and returns to 0 otherwise.
        var angle = isAdd ? -45 : 0;
        
        addButton.transform.DORotate(new Vector3(0f, 0f, angle), rotDuration);
        isAdd = !isAdd;
    }

    /// <summary>
    /// 편집옵션창을 닫습니다.
    /// </summary>
    public void Close()
    {
        gameObject.SetActive(false);
    }
}
