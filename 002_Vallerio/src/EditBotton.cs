/*
 * Tooltip button that shows an EditItemSO's tooltip text and icon and, on click, posts that item
 * through OnClickEditItem, which BottomMenuView relays to the view model.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UniRx;
using VallerioUtils;

public class EditBotton : TooltipButton
{
    [SerializeField]
    private EditItemSO editItem;

    internal readonly Event<EditItemSO> OnClickEditItem = new Event<EditItemSO>();
    internal override void Awake()
    {
        base.Awake();
        // editItem must be assigned in the inspector, since Awake reads it at once.
        Config(editItem.tooltipText, editItem.buttonIcon);
    }

    internal override void OnButtonClick()
    {
        Config(editItem.tooltipText, editItem.buttonIcon);
        OpenSideMenu();

        OnClickEditItem.Post(editItem);
    }

    /// <summary>
    /// EditButton 버튼 클릭시 사이드 메뉴를 오픈합니다.
    /// </summary>
    private void OpenSideMenu()
    {
        Debug.Log("EditButton: OpenSideMenu");
    }
}
