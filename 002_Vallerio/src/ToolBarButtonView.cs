/*
 * A toolbar button with hover, selected and deselected colours. A click selects it and keeps it
 * selected. While it is not selected, hovering highlights it and leaving resets it to deselected.
 * Deselected and Selected are public so other code can change the state. The outline shows only
 * while the pointer is held down.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ToolBarButtonView : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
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
    [SerializeField] private Color backroundSelected;
    [SerializeField] private Color backroundDeselected;

    [SerializeField] private Color iconHovered;
    [SerializeField] private Color iconSelected;
    [SerializeField] private Color iconDeselected;

    private bool isSelected = false;

    public Button Button => this.button;

    void Awake()
    {
        // Added in Awake, so the listener is registered once for the object's lifetime.
        this.button.onClick.AddListener(() => {
            this.Selected();
        });
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if(!this.isSelected)
            this.Hovered();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Leaving uses the deselected colours as the resting look; a selected button is left
        // unchanged.
        if (!this.isSelected)
            this.Deselected();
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
        this.backgroundImage.color = this.backroundHovered;
        this.icon.color = this.iconHovered;
    }

    /// <summary>
    /// Also callable without a click, which sets the selected look and stops hover changes.
    /// </summary>
    public void Selected()
    {
        this.backgroundImage.color = this.backroundSelected;
        this.icon.color = this.iconSelected;
        this.isSelected = true;
    }

    public void Deselected()
    {
        this.backgroundImage.color = this.backroundDeselected;
        this.icon.color = this.iconDeselected;
        this.isSelected = false;
    }
}
