/*
 * Drives one toolbar title button. A click marks it selected and reports, through OnClickItem, the
 * model last passed to UpdateUI. Pointer enter and exit show a hover shade only while the button
 * is not selected. Configuraion stores the sub-asset list and shows the first entry's sprite
 * unless a fixed title sprite is given. It also switches raycasting, masking and interactivity on
 * or off together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AssetButtonView : MonoBehaviour, IPointerExitHandler, IPointerEnterHandler
{
    private List<ToolBarItemModel> models;
    private ToolBarItemModel lastSelectedModel;

    #region VARIABLES

    [SerializeField] private Image assetImage;
    [SerializeField] private Button assetButton;
    [SerializeField] private GameObject extendedView;
    [SerializeField] private Image backgroundImage;
    [SerializeField] private GameObject outline; // 테두리
    public Action<ToolBarItemModel> OnClickItem;
    public Action<int> OnHoverEnterItem;
    public Action<int> OnHoverExitItem;

    #endregion

    /// <summary>
    /// Selected sets this and DeSelected clears it. While it is true, hover enter and exit leave
    /// the look untouched, so the selected shade is not overwritten.
    /// </summary>
    private bool isSelected;

    private void Awake()
    {
        assetButton.onClick.AddListener(() =>
        {
            // Selection styling runs before listeners are told, so handlers see the button already
            // selected. The model sent is null if UpdateUI never ran.
            Selected();
            OnClickItem?.Invoke(lastSelectedModel);
        });
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if(!isSelected)
            Hovered();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Exit reuses DeSelected to hide the hover background. This is harmless because the branch
        // only runs while nothing is selected.
        if(!isSelected)
            DeSelected();
    }

    // 넘어오는 데이터는 툴바버튼이 가지는 하위 에셋들이라 보면 됨.
    public void Configuraion(List<ToolBarItemModel> models, bool isEnabledTitleBtnInteractable, Sprite staticTitleSprite)
    {
        this.models = models;
        if (models != null && models.Count > 0)
        {
            UpdateUI(models[0], staticTitleSprite);
        }

        Image parentBtnImage = GetComponent<Image>();
        parentBtnImage.raycastTarget = isEnabledTitleBtnInteractable;
        parentBtnImage.maskable = isEnabledTitleBtnInteractable;

        Image titleBtnImage = assetButton.GetComponent<Image>();
        assetButton.interactable = isEnabledTitleBtnInteractable;

        assetImage.raycastTarget = isEnabledTitleBtnInteractable;
        assetImage.maskable = isEnabledTitleBtnInteractable;
    }

    // Item 선택
    public void Selected()
    {
        backgroundImage.enabled = true;
        backgroundImage.color = ColorsSO.Object.CS_Black;
        outline.SetActive(true); // 여기 테두리
        isSelected = true;
    }

    public void DeSelected()
    {
        backgroundImage.enabled = false;
        outline.SetActive(false);
        isSelected = false;
    }

    // Item 호버
    private void Hovered()
    {
        backgroundImage.enabled = true;
        backgroundImage.color = ColorsSO.Object.CS_Gray900;
    }

    public void UpdateUI(ToolBarItemModel model, Sprite staticTitleSprite)
    {
        lastSelectedModel = model;
        assetImage.sprite = (staticTitleSprite == null) ? model.sprite : staticTitleSprite;
    }
    
}
