/*
 * Colours a set of border images and a text to show normal, hover and focused states. Select and
 * deselect events set or clear a focus flag and fire the matching UnityEvents. While focused,
 * pointer enter and exit change nothing, so the focus colours survive the pointer leaving. The
 * string overloads set the same flag and border colour but leave the text and events alone.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class PointerInteractor : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
    [Header("Border")]
    [SerializeField] protected Color32 normalBorderColor;
    [SerializeField] protected Color32 hoverBorderColor;
    [SerializeField] protected Color32 focusedBorderColor;
    [SerializeField] protected List<Image> borders = new List<Image>();

    [Header("Font")]
    [SerializeField] protected TMP_Text text;
    [SerializeField] protected Color32 textNormalColor;
    [SerializeField] protected Color32 textHoverColor;
    [SerializeField] protected Color32 textFocusedColor;

    public UnityEvent OnSelectEvent = new UnityEvent();
    public UnityEvent OnDeselectEvent = new UnityEvent();
    /// <summary>
    /// Guards the hover handlers. Only the select and deselect methods change it.
    /// </summary>
    private bool isFocus = false;

    protected virtual void Awake()
    {
        // Only the borders get a starting colour here. The text keeps its assigned colour until
        // the first pointer or select event.
        borders.ForEach((image) => image.color = normalBorderColor);
    }

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        if (!isFocus)
        {
            borders.ForEach((image) => image.color = hoverBorderColor);
            text.color = textFocusedColor;
        }
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        if (!isFocus)
        {
            borders.ForEach((image) => image.color = normalBorderColor);
            text.color = textNormalColor;
        }
    }

    public virtual void OnSelect(BaseEventData eventData)
    {
        isFocus = true;
        borders.ForEach((image) => image.color = focusedBorderColor);
        text.color = textFocusedColor;
        OnSelectEvent.Invoke();
    }

    public virtual void OnDeselect(BaseEventData eventData)
    {
        isFocus = false;
        borders.ForEach((image) => image.color = normalBorderColor);
        text.color = textNormalColor;
        OnDeselectEvent.Invoke();
    }

    /// <summary>
    /// The string argument is ignored, so this can be wired to any event that passes a string.
    /// </summary>
    public void OnSelect(string s)
    {
        isFocus = true;
        borders.ForEach((image) => image.color = focusedBorderColor);
    }

    public void OnDeselect(string s)
    {
        isFocus = false;
        borders.ForEach((image) => image.color = normalBorderColor);
    }
}
