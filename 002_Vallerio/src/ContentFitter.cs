/*
 * Each LateUpdate samples the content's height. Only when it differs from the last sample does
 * this resize its own RectTransform and mark the parent's layout for rebuild. The subscription is
 * disposed with this component.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

public class ContentFitter : MonoBehaviour
{
    [SerializeField] private RectTransform content;

    private void OnEnable()
    {
        this.LateUpdateAsObservable()
            .Select(_ => content.rect.height)
            .DistinctUntilChanged()
            .Subscribe(FitSize)
            .AddTo(this);
    }

    private void FitSize(float h)
    {
        GetComponent<RectTransform>().FitWithContentSize(false, false, true);
        LayoutRebuilder.MarkLayoutForRebuild(transform.parent.GetComponent<RectTransform>());
    }
}
