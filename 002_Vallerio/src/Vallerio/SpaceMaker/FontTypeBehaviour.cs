/*
 * Binds a font asset dropdown, a font style dropdown and a font size field to a TextTracker in
 * both directions. ToBind first registers the UI listeners that push edits into the tracker. It
 * then subscribes to the tracker, so its FontSize, FontStyleOptions and FontAsset values are
 * written back into those controls. FontSO maps between dropdown indices and font styles or
 * assets.
 */
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using TMPro;

namespace Vallerio.SpaceMaker
{
    public class FontTypeBehaviour : MonoBehaviour, IPropertyTrackerBinder
    {
        [SerializeField] private TMP_Dropdown fontAssetDropdown;
        [SerializeField] private TMP_Dropdown fontStyle;
        [SerializeField] private TMP_InputField fontSize;
        [SerializeField] private FontSO fontSO;

        private TextTracker textTracker;
        private ValueChecker valueChecker = new();

        public void ToBind(PropertyTracker tracker)
        {
            textTracker = tracker as TextTracker;
            fontStyle.onValueChanged.AddListener(index =>
            {
                ReceiveFontStyleFromDropDown(index);
            });
            fontSize.onValueChanged.AddListener(index =>
            {
                ReceiveFontSizeFromDropDown(index);
            });
            fontAssetDropdown.onValueChanged.AddListener(index =>
            {
                ReceiveFontAssetFromDropDown(index);
            });
            // Writing fontSize.text or fontStyle.value here can raise the onValueChanged listeners
            // registered above, so tracker updates may flow back through the Receive methods.
            textTracker.FontSize.Subscribe(size =>
            {
                fontSize.text = size.ToString();
            }).AddTo(this);
            textTracker.FontStyleOptions.Subscribe(style =>
            {
                fontStyle.value = fontSO.GetFontStyleIndex(style);
            }).AddTo(this);
            textTracker.FontAsset.Subscribe(asset =>
            {
                // A null asset is ignored, and the dropdown stays as it is.
                if (asset != null)
                {
                    var index = fontSO.GetFontIndex(asset);

                    // An asset that FontSO doesn't list (index -1) is replaced by the first FontSO
                    // font, and the dropdown isn't touched on this pass.
                    if (index == -1)
                    {
                        textTracker.SetFontAssetFromInspector(fontSO.GetFontAsset(0));
                        return;
                    }

                    fontAssetDropdown.value = index;
                }
            }).AddTo(this);
        }

        /// <summary>
        /// Called on every change to the size field's text, not only when editing ends.
        /// CheckInteger gets RestoreFontSize as its alternative path.
        /// </summary>
        private void ReceiveFontSizeFromDropDown(string size)
        {
            valueChecker.CheckInteger(size, value =>
            {
                textTracker.SetFontSizeFromInspector(value);
            },
            textTracker.RestoreFontSize);
        }

        private void ReceiveFontStyleFromDropDown(int index)
        {
            textTracker.SetFontStyleFromInspector(index);
        }

        private void ReceiveFontAssetFromDropDown(int index)
        {
            // FontSO turns the dropdown index back into an asset, the reverse of the GetFontIndex
            // lookup above.
            textTracker.SetFontAssetFromInspector(fontSO.GetFontAsset(index));
        }
    }
}
