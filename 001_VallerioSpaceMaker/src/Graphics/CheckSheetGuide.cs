/*
 * Shows or hides a text label and resizes the guide so the box shrinks by the text area's width
 * when the text is hidden and grows back when it is shown. The text type comes from the inspector
 * through OnChangedTextType, or from SetCheckSheetTextType, and goes into a reactive property.
 * Start subscribes OnAdjust to distinct changes of that property. Hiding asks maintainBoxLayout
 * for the second layout's width, stores it, and invokes the right or left resizer depending on the
 * sign of sizeDelta.x. Showing reverses that and restores the layout ratio. After either resize,
 * the anchor control re-places its thumb.
 */
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Vallerio.SpaceMaker.Graphics
{
    public class CheckSheetGuide : MonoBehaviour
    {
        [FormerlySerializedAs("LeftResizerActor")] [SerializeField]
        UnityEvent<Vector2> leftResizerActor = new ();

        [FormerlySerializedAs("RightResizerActor")] [SerializeField]
        UnityEvent<Vector2> rightResizerActor = new ();

        [SerializeField]
        MaintainBoxLayout maintainBoxLayout;

        [SerializeField]
        AnchorPropertyControl anchorPropertyControl;

        [SerializeField]
        [OnChangedCall(nameof(OnChangedTextType), OnChangedCallAttribute.RuntimeCriteriaEnum.EqualTo)]
        CheckSheetTextType checkSheetTextType;

        [SerializeField]
        TMPro.TMP_Text text;

        /// <summary>
        /// -1 means no hide has stored a width yet, so showing skips the resize; otherwise holds
        /// the width removed on hide, as a magnitude.
        /// </summary>
        float invisibleWidth = -1;

        public ReactiveProperty<CheckSheetTextType> TextTypeProperty { get; } = new (CheckSheetTextType.TextVisible);

        void Start()
        {
            TextTypeProperty.DistinctUntilChanged()
                .Subscribe((type) => OnAdjust(type))
                .AddTo(this);
        }

        void OnChangedTextType()
        {
            TextTypeProperty.Value = checkSheetTextType;

            Debug.Log($"OnChangedTextType  {TextTypeProperty.Value}");
        }

        void OnAdjust(CheckSheetTextType textType)
        {
            switch (textType)
            {
                case CheckSheetTextType.TextVisible:
                    if (invisibleWidth != -1)
                    {
                        // The width is read before the resize event, so it is the shrunk width.
                        float width = GetComponent<RectTransform>().sizeDelta.x;

                        if (width > 0)
                        {
                            ResizeRightAlignment(invisibleWidth);

                            // With a shrunk width of 200 and invisibleWidth 50, the ratio passed
                            // is 1 - 50/250 = 0.8.
                            maintainBoxLayout.RestoreLayout(1 - (invisibleWidth / (width + invisibleWidth)));
                        }
                        else
                        {
                            ResizeLeftAlignment(-invisibleWidth);

                            // For a negative width of -200 and invisibleWidth 50, the ratio is 1 -
                            // (-50)/(-250) = 0.8, the same as the positive case.
                            maintainBoxLayout.RestoreLayout(1 - (invisibleWidth * -1 / (width + ( -invisibleWidth))));
                        }

                        anchorPropertyControl.OnPostResize();
                    }

                    text.gameObject.SetActive(true);

                    break;

                case CheckSheetTextType.TextInvisible:
                    // The box is shrunk only when SecondLayoutInvisible returns true; the text is
                    // hidden either way.
                    if (maintainBoxLayout.SecondLayoutInvisible(out invisibleWidth))
                    {
                        // Stored as a magnitude so each branch can apply it with the sign matching
                        // the guide's direction.
                        invisibleWidth = Mathf.Abs(invisibleWidth);

                        if (GetComponent<RectTransform>().sizeDelta.x > 0)
                        {
                            ResizeRightAlignment(-invisibleWidth);
                        }
                        else
                        {
                            ResizeLeftAlignment(invisibleWidth);
                        }

                        anchorPropertyControl.OnPostResize();
                    }

                    text.gameObject.SetActive(false);

                    break;
            }
        }

        void ResizeRightAlignment(float deltaWidth)
        {
            rightResizerActor.Invoke(new Vector2(deltaWidth, 0));
        }

        void ResizeLeftAlignment(float deltaWidth)
        {
            leftResizerActor.Invoke(new Vector2(deltaWidth, 0));
        }
        
        public void SetCheckSheetTextType(bool textOn)
        {
            checkSheetTextType = textOn ? CheckSheetTextType.TextVisible : CheckSheetTextType.TextInvisible;

            TextTypeProperty.Value = checkSheetTextType;
        }
    }
}
