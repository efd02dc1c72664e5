/*
 * Restyles a TMP_Dropdown for pointer hover and click. It uses the text color and border images
 * inherited from PointerInteractor, plus its own background and icon colors. A click applies the
 * focus style and hooks both the open list's item toggles and the root-level blocker button, so
 * the default style returns when the list closes. While the list is open, enter and exit events
 * are filtered so they do not overwrite the focus style.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using TMPro;

public class DropdownPointerInteractor : PointerInteractor, IPointerClickHandler
{
    [Header("Dropdown")]
    [SerializeField] private TMP_Dropdown dropdown;

    private RectTransform rt;

    [Header("Background")]
    [SerializeField] private Image background;
    [SerializeField] private Color normalBgColor;
    [SerializeField] private Color hoverBgColor;
    [SerializeField] private Color focusBgColor;

    [Header("Icon")]
    [SerializeField] private GameObject icon;
    private Image iconImg;
    [SerializeField] private Color iconNormalColor;
    [SerializeField] private Color iconHoverColor;
    [SerializeField] private Color iconFocusedColor;

    protected override void Awake()
    {
        base.Awake();
        iconImg = icon.GetComponent<Image>();
        rt = GetComponent<RectTransform>();
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        // While the list is open, the hover style applies only if the pointer is inside this
        // dropdown's own rect, so moving over the list leaves the focus style in place.
        if (dropdown.IsExpanded && !RectTransformUtility.RectangleContainsScreenPoint(rt, eventData.position))
        {
            return;
        }

        SetHoverStyle();
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        // Leaving the dropdown keeps the focus style while the list is open.
        if (dropdown.IsExpanded) return;
        SetDefaultStyle();
    }

    /// <summary>
    /// Overridden as empty, so select and deselect events cause no restyling here.
    /// </summary>
    public override void OnSelect(BaseEventData eventData) { }
    public override void OnDeselect(BaseEventData eventData) { }

    public void OnPointerClick(PointerEventData eventData)
    {
        SetFocusStyle();

        // TMP_Dropdown creates a "Blocker" under the root while open; clicking it or picking an item
        // closes the list, so the style is reset there.
        Transform list = transform.Find("Dropdown List");

        // Either lookup can return null, and then no style reset is hooked for that path.
        if (list != null)
        {
            foreach (Toggle toggle in list.GetComponentsInChildren<Toggle>())
            {
                toggle.onValueChanged.AddListener(_ => SetDefaultStyle());
            }
        }

        Transform blocker = transform.root.Find("Blocker");

        if (blocker != null)
        {
            Button btn = blocker.GetComponent<Button>();
            btn.onClick.AddListener(() =>
            {
                SetDefaultStyle();
                // Clears every listener on the blocker, this one included, so each hook fires
                // once.
                btn.onClick.RemoveAllListeners();
            });
        }
    }

    public void SetDefaultStyle()
    {
        background.color = normalBgColor;
        text.color = textNormalColor;
        iconImg.color = iconNormalColor;
        icon.transform.rotation = Quaternion.Euler(Vector3.zero);
        borders.ForEach(image =>
        {
            image.color = normalBorderColor;
        });
    }

    public void SetHoverStyle()
    {
        background.color = hoverBgColor;
        text.color = textHoverColor;
        iconImg.color = iconHoverColor;
        icon.transform.rotation = Quaternion.Euler(Vector3.zero);
        borders.ForEach(image =>
        {
            image.color = hoverBorderColor;
        });
    }

    public void SetFocusStyle()
    {
        background.color = focusBgColor;
        text.color = textFocusedColor;
        iconImg.color = iconFocusedColor;
        // The icon is flipped 180 degrees on z to mark the open state; the other two styles set it
        // back to zero.
        icon.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 180f));
        borders.ForEach(image =>
        {
            image.color = focusedBorderColor;
        });
    }
}
