/*
 * Recolors a background image and an icon image through three pointer states: highlight on enter,
 * normal on exit and selected on click. Each handler overwrites both colors, so the latest event
 * wins. Because no selected flag is kept, leaving a clicked button puts it back to normal colors.
 * The handlers are virtual, so a subclass may override them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using TMPro;

/// <summary>
/// 버튼 클릭 시 변경되는 색상을 설정하기 위한 컨트롤러 입니다.
/// </summary>
public class ButtonColorController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    [SerializeField]
    private Image bgImage;
    [SerializeField]
    private Image iconImage;

    [SerializeField]
    private Color bgNormalColor =  new Color(255f, 255f, 255f, 255f);
    [SerializeField]
    private Color iconNormalColor =  new Color(255f, 255f, 255f, 255f);

    [SerializeField]
    private Color bgHighlightColor =  new Color(255f, 255f, 255f, 255f);
    [SerializeField]
    private Color iconHighlightColor =  new Color(255f, 255f, 255f, 255f);

    [SerializeField]
    private Color bgSelectedColor =  new Color(255f, 255f, 255f, 255f);
    [SerializeField]
    private Color iconSelectedColor =  new Color(255f, 255f, 255f, 255f);

    /// <summary>
    /// Unity's EventSystem calls these handlers only when the object receives UI raycasts.
    /// </summary>
    public virtual void OnPointerEnter (PointerEventData eventData) 
    {
        bgImage.color = bgHighlightColor;
        iconImage.color = iconHighlightColor;
    }

    public virtual void OnPointerExit (PointerEventData eventData) 
    {
        bgImage.color = bgNormalColor;
        iconImage.color = iconNormalColor;
    }

    public virtual void OnPointerClick (PointerEventData eventData) 
    {
        bgImage.color = bgSelectedColor;
        iconImage.color = iconSelectedColor;
    }
}
