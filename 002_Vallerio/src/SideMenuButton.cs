using UnityEngine;
using UnityEngine.UI;
using VallerioUtils;
using VallerioXR.Place;

/// <summary>
/// SideMenuView에 포함되어 있는 SideMenuButton.
/// 버튼별 타입이 맵핑된 SO에서 선언된 타입을 받아옵니다.
/// </summary>
public class SideMenuButton : MonoBehaviour
{
    public Event<EditItemSO> OnClickButton = new Event<EditItemSO>();

    [SerializeField]
    private EditItemSO editItemSO;
    [SerializeField]
    private Image buttonImage;

    private Button button;

    private void Awake() {
        button = GetComponent<Button>();

        buttonImage.sprite = editItemSO.buttonIcon;
    }

    /// <summary>
    /// 버튼이 활성화되면 클릭이벤트에 리스너를 부착합니다. 클릭시 SideMenuButton이 속한 EditItemSO를 내보냅니다.
    /// </summary>
    private void OnEnable() {
        // Paired with OnDisable, so that each enable adds exactly one listener.
        button.onClick.AddListener(()=>{
            OnClickButton.Post(editItemSO);
        });
    }

    /// <summary>
    /// 버튼이 비활성화 되면 클릭이벤트의 리스너를 제거합니다.
    /// </summary>
    private void OnDisable() {
        // This removes every runtime listener on the button, not only the one added here.
        button.onClick.RemoveAllListeners();
    }
}
