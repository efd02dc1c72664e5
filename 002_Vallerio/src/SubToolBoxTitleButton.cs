/*
 * Works as a tab button that shows selection through the indicator's alpha, the icon's alpha and
 * the button's normal color. While unselected, hovering brightens the icon. Awake captures the
 * starting colors and exposes the button's click event as onClick, so subscribers must attach
 * after Awake. Select and Deselect set isSelected and redraw through UpdateUI.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SubToolBoxTitleButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private Button button;
    [SerializeField] private Image iconImage;
    [SerializeField] private Image selectedIndicatorImage;

    private Color iconDefaultColor;
    private bool isSelected;
    public Button.ButtonClickedEvent onClick;

    private Color buttonNormalColor;
    /// <summary>
    /// This color is swapped into normalColor while selected, so the selected tint shows in the
    /// button's resting state.
    /// </summary>
    private Color32 buttonSelectedColor;

    private void Awake()
    {
        buttonNormalColor = button.colors.normalColor;
        buttonSelectedColor = button.colors.selectedColor;
        iconDefaultColor = iconImage.color;

        // onClick refers to the button's own event object, so its listeners fire on real clicks
        // and are cleared in OnDestroy.
        onClick = button.onClick;
    }

    private void OnDestroy()
    {
        button.onClick.RemoveAllListeners();
    }

    public void Deselect()
    {
        isSelected = false;
        UpdateUI();
    }

    public void Select()
    {
        isSelected = true;
        UpdateUI();
    }

    private void OnHoverEnter()
    {
        if (isSelected)
            return;

        // Only alpha changes to full; the icon's RGB is kept.
        iconImage.color = new Color(iconDefaultColor.r, iconDefaultColor.g, iconDefaultColor.b, 1);
    }

    private void OnHoverExit()
    {
        if (isSelected)
            return;

        // Restores the color captured in Awake. Selected buttons skip hover entirely, so
        // UpdateUI's selected look is never overwritten.
        iconImage.color = iconDefaultColor;
    }

    private void UpdateUI()
    {
        var selectedIndicatorColor = selectedIndicatorImage.color;
        selectedIndicatorColor.a = isSelected ? 1 : 0;
        selectedIndicatorImage.color = selectedIndicatorColor;

        var iconColor = iconImage.color;
        // Unselected means the indicator is hidden and the icon is drawn at 0.3 alpha.
        iconColor.a = isSelected ? 1 : 0.3f;
        iconImage.color = iconColor;

        var buttonColors = button.colors;
        buttonColors.normalColor = isSelected ? buttonSelectedColor : buttonNormalColor;
        button.colors = buttonColors;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        OnHoverEnter();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        OnHoverExit();
    }
}
