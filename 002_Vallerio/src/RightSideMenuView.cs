using UnityEngine;
using VallerioUtils;
using System.Collections.Generic;
using VallerioXR.Place;

/// <summary>
/// SpaceScene의 SpaceView에 속해있는 SideMenuView.
/// 해당 뷰에서는 정보 사이드메뉴의 UI업데이트를 담당하고 이벤트를 트리거합니다. 
/// </summary>
public class RightSideMenuView : MonoBehaviour
{
    private float width;
    public float Width => width;
    public List<SideMenuButton> SideMenuButtons => sideMenuButtons;

    internal readonly Event<EditType> OnEditTypeAction;
    private List<SideMenuButton> sideMenuButtons = new List<SideMenuButton>();

    private void Awake()
    {
        // Width is read once in Awake, so later layout changes are not reflected.
        width = GetComponent<RectTransform>().rect.width;

        // Only children present at Awake are collected; buttons added later are not bound.
        foreach (var sideMenuButton in GetComponentsInChildren<SideMenuButton>())
        {
            sideMenuButtons.Add(sideMenuButton);
        }
    }

    /// <summary>
    /// 탐색모드의 경우 사이드 메뉴를 비활성화하고 편집모드의 경우 활성화 합니다.
    /// </summary>
    /// <param name="action">현재의 SpaceDetailAction</param>
    public void Init(AllSpaceDetailView.SpaceDetailAction action)
    {
        this.gameObject.SetActive(action == AllSpaceDetailView.SpaceDetailAction.Edit);
    }
}
