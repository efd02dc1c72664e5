/*
 * Plays a bounce-and-fade splash and destroys itself once both the animation has finished and
 * SetDestoryView has been called, in either order. isDesctoryView records that the first of those
 * two events happened.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SplashView : MonoBehaviour
{
    [SerializeField]
    private Image image;

    private bool isDesctoryView = false;

    Sequence splashSequence;

    private void Awake()
    {
        // The 3 s scale tween is joined with a 1 s fade, so OnComplete runs after about 3 s.
        this.splashSequence = DOTween.Sequence().OnStart(() =>
        {
            this.image.transform.localScale = Vector3.one;

            Color color = this.image.color;

            this.image.color = new Color(color.r, color.g, color.b, 1);
        }).Append(this.image.transform.DOScale(1, 3).SetEase(Ease.OutBounce)).Join(this.image.DOFade(1, 1)).OnComplete(() =>
        {
            // If SetDestoryView came first, the flag is already true and the view is destroyed
            // now.
            if (isDesctoryView)
            {
                this.DestoryView();
            }

            this.isDesctoryView = true;
        });
    }

    public void SetDestoryView()
    {
        if (this.isDesctoryView)
        {
            this.DestoryView();
        }

        isDesctoryView = true;
    }

    private void DestoryView()
    {
        if(this.isDesctoryView)
            Destroy(this.gameObject);
    }
}
