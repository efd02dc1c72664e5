/*
 * Tints a line image while the pointer is over it, but only if it enters with the left button
 * held, as during a drag; entering without the button or leaving restores normalColor.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LineHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private Image line;

    [SerializeField] private Color normalColor;

    [SerializeField] private Color hoverColor;

    public void OnPointerEnter(PointerEventData eventData) {
        if (Input.GetMouseButton(0))
        {
            OnHover();
        }
        else
        {
            Normal();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Normal();
    }

    private void OnHover()
    {
        line.color = hoverColor;
    }
    private void Normal()
    {
        line.color = normalColor;
    }
}
