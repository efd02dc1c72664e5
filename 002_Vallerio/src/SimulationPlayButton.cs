/*
 * A play toggle button with hover, selected and deselected colours. A click while not playing
 * switches to the selected colours and invokes OnClickPlayAction. It then starts a looping icon
 * fade and sets isPlaying. While playing, hover enter and exit are ignored and only Deselected,
 * called from outside, returns it to idle. The outline shows only while the pointer is held down.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SimulationPlayButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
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

    private bool isPlaying = false;

    public UnityEngine.Events.UnityAction OnClickPlayAction;

    private Tween iconAnimation;

    private void OnEnable()
    {
        // Clicks while already playing do nothing, so play cannot be restarted until Deselected
        // runs.
        this.button.onClick.AddListener(() => {
            if (!this.isPlaying)
            {
                this.backgroundImage.color = backroundSelected;
                this.icon.color = this.iconSelected;

                // The action is invoked before the fade starts and before isPlaying is set.
                this.OnClickPlayAction?.Invoke();

                this.PlayAnimation();
                isPlaying = true;
            }
        });
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!this.isPlaying)
            this.Hovered();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!this.isPlaying)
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

    public void Deselected()
    {
        // Does nothing when not playing; otherwise resets colours, clears the flag and pauses the
        // fade.
        if (this.isPlaying)
        {
            this.backgroundImage.color = backroundDeselected;
            this.icon.color = iconDeselected;

            this.isPlaying = false;

            this.StopAnimation();
        }
    }

    /// <summary>
    /// Called only from pointer exit while not playing, so clearing isPlaying here does not end a
    /// running play.
    /// </summary>
    private void Normal()
    {
        this.backgroundImage.color = backroundDeselected;
        this.icon.color = iconDeselected;

        this.isPlaying = false;
    }

    private void PlayAnimation()
    {
        // Fades icon alpha to 0.45 over 0.4 s, with -1 loops meaning forever and Yoyo fading back
        // and forth. OnPause restores the deselected colours, which also resets the alpha the fade
        // left mid-way.
        this.iconAnimation = this.icon.DOFade(0.45f, 0.4f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo).OnPause(() =>
        {
            this.icon.color = iconDeselected;
            this.backgroundImage.color = this.backroundDeselected;
        });
    }

    private void StopAnimation()
    {
        // Pausing triggers the OnPause callback set in PlayAnimation, so the colour reset happens
        // here too.
        this.iconAnimation.Pause();
    }
}
