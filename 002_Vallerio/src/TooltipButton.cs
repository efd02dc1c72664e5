/*
 * A button with an icon and a hover tooltip. Awake hooks the click to OnButtonClick, which
 * subclasses can override, and sets the tooltip image and text to zero alpha at once. Pointer
 * enter shows the tooltip, fades both to full alpha over half a second and tints the icon. Pointer
 * exit hides the tooltip, resets alpha instantly and turns the icon white.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using VallerioUtils;
using TMPro;
using UnityEngine.EventSystems;

public class TooltipButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private Color highlightedColor = new(255, 49, 88, 255);

    [SerializeField]
    private GameObject tooltip;

    [SerializeField]
    private TMP_Text tooltipText;

    [SerializeField]
    private Image icon;

    virtual internal void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OnButtonClick);

        tooltip.GetComponent<Image>().DOFade(0, 0);
        tooltipText.DOFade(0, 0);
    }

    virtual internal void Config(string toolTipText, Sprite buttonIcon)
    {
        tooltipText.text = toolTipText;
        icon.sprite = buttonIcon;
    }

    virtual internal void OnButtonClick()
    {

    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        tooltip.SetActive(true);

        tooltip.GetComponent<Image>().DOFade(1, 0.5f);
        tooltipText.DOFade(1, 0.5f);
        this.icon.color = highlightedColor;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        tooltip.SetActive(false);

        tooltip.GetComponent<Image>().DOFade(0, 0f);
        tooltipText.DOFade(0, 0);
        this.icon.color = Color.white;
    }
}
