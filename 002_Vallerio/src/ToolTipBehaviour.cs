/*
 * Tooltip that fades in over half a second on pointer enter, and on pointer exit fades out and
 * then deactivates.
 */
using DG.Tweening;
using VallerioXR.Place;
using UnityEngine;
using UnityEngine.EventSystems;

public class ToolTipBehaviour : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private CanvasGroup toolTipCanvas;

    private void Awake()
    {
        // A zero-length fade sets alpha to 0, so the first show starts transparent.
        toolTipCanvas.DOFade(0, 0);
        toolTipCanvas.gameObject.SetActive(false);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        toolTipCanvas.gameObject.SetActive(true);
        toolTipCanvas.DOFade(1, 0.5f);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // The object is deactivated only once the fade-out finishes.
        toolTipCanvas.DOFade(0, 0.5f).OnComplete(() => { toolTipCanvas.gameObject.SetActive(false); });
    }
}
