using DG.Tweening;
using UnityEngine;

/// <summary>
/// Fade In 및 Fade Out 처리
/// </summary>
public class FadeAnimation : MonoBehaviour
{
    #region VARIABLES
    
    [SerializeField] private float fadeInDuration = 0.1f;
    [SerializeField] private float fadeOutDuration = 0.2f;
    [SerializeField] private float delayTime = 2f;
    
    #endregion
    
    
    [SerializeField] private CanvasGroup canvasGroup;
    
    private void Awake()
    {
        // The group starts fully transparent, so nothing shows before the fade-in starts.
        canvasGroup.alpha = 0f;
    }

    private void Start()
    {
        /* Sequence에 순차적으로 설정값을 추가하면 순차 실행할 수 있다. */
        Sequence mySequence = DOTween.Sequence();

        /* 페이드 인 */
        mySequence.Append(canvasGroup.DOFade(1f, fadeInDuration));

        /* 페이드 인 하고 잠시 대기 후 페이드 아웃 */
        mySequence.Append(canvasGroup.DOFade(0f, fadeOutDuration).SetDelay(delayTime));

        /* 해당 효과가 끝나면 화면에서 사라진다. */
        mySequence.AppendCallback(() =>
        {
            // The whole object is destroyed once the fade-out has finished.
            Destroy(gameObject);
        });
    }
}
