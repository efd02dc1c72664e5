/*
 * A stop button that swaps between hover and normal colours as the pointer enters and leaves. It
 * shows an outline while pressed and forwards each click to OnClickStopAction. Unlike the play
 * button it has no selected state, so hover styling always applies. Normal is public so other code
 * can reset its look.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SimulationStopButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField]
    private Button button;
    [SerializeField]
    private Image backgroundImage;
    [SerializeField]
    private Image icon;
    [SerializeField]
    private GameObject outline;

    [SerializeField] private Color backroundHovered;
    [SerializeField] private Color backroundNormal;

    [SerializeField] private Color iconHovered;
    [SerializeField] private Color iconNormal;

    public UnityEngine.Events.UnityAction OnClickStopAction;

    private void OnEnable()
    {
        // The action is read at click time, so it can be assigned after OnEnable; when it is null
        // a click does nothing.
        this.button.onClick.AddListener(() =>
        {
            this.OnClickStopAction?.Invoke();
        });
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        this.Hovered();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        this.Normal();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        this.outline.SetActive(true);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        this.outline.SetActive(false);
    }

    private void Hovered()
    {
        this.backgroundImage.color = backroundHovered;
        this.icon.color = iconHovered;
    }

    public void Normal()
    {
        this.backgroundImage.color = backroundNormal;
        this.icon.color = iconNormal;
    }
}
