/*
 * Mirrors the text and typography of the TMP_InputField under this object into reactive
 * properties, and applies inspector edits to it. StartTracking seeds every value. It then re-reads
 * all six whenever the field's text component marks its vertices dirty, which is how the setters
 * below feed their changes back into the properties. Font size is kept as a whole number.
 */
using System;
using TMPro;
using UniRx;
using UnityEngine;

/// <summary>
/// 텍스트 관련 Track 하는 Script
/// </summary>
public class TextTracker : PropertyTracker
{
    public ReactiveProperty<string> TextContent = new ReactiveProperty<string>("");
    public ReactiveProperty<Color> TextColor = new ReactiveProperty<Color>(Color.white);
    public ReactiveProperty<TextAlignmentOptions> TextAlignmentOptions { get; } = new ReactiveProperty<TextAlignmentOptions>();
    public ReactiveProperty<int> FontSize { get; } = new ReactiveProperty<int>(); // int만 입력가능하도록 함
    public ReactiveProperty<FontStyles> FontStyleOptions { get; } = new ReactiveProperty<FontStyles>();
    public ReactiveProperty<TMP_FontAsset> FontAsset { get; } = new ReactiveProperty<TMP_FontAsset>();

    private TMP_InputField assetInputField;

    private IDisposable textDisposable;

    public override TrackerType type => TrackerType.Text;

    protected override void Awake()
    {
        // Takes the first TMP_InputField on this object or its children; every method below relies
        // on it.
        assetInputField = GetComponentInChildren<TMP_InputField>();
    }

    public override void StartTracking(Vallerio.SpaceMaker.AssetStateMachine stateMachine)
    {
        base.StartTracking(stateMachine);
        // Disposes a previous subscription, so repeated StartTracking calls leave a single
        // listener.
        StopTracking();

        InitValues();

        textDisposable = assetInputField
            .textComponent
            .DirtyVerticesCallbackAsObservable()
            .Subscribe(_ =>
            {
                TextContent.Value = assetInputField.text;
                TextColor.Value = assetInputField.textComponent.color;
                TextAlignmentOptions.Value = assetInputField.textComponent.alignment;
                FontStyleOptions.Value = assetInputField.textComponent.fontStyle;
                // The cast truncates, so a point size of 14.7 is reported as 14.
                FontSize.Value = (int)assetInputField.pointSize;
                FontAsset.Value = assetInputField.fontAsset;
            })
            .AddTo(this);
    }

    public override void StopTracking()
    {
        textDisposable?.Dispose();
        textDisposable = null;
    }

    private void InitValues()
    {
        TextContent.Value = assetInputField.text;
        TextColor.Value = assetInputField.textComponent.color;
        TextAlignmentOptions.Value = assetInputField.textComponent.alignment;
        FontStyleOptions.Value = assetInputField.textComponent.fontStyle;
        FontSize.Value = (int)assetInputField.pointSize;
        FontAsset.Value = assetInputField.fontAsset;
    }

    //Text Info 변경 이벤트 처리
    private void OnTextChanged(string text)
    {
        TextContent.Value = text;
    }

    #region PropertyTrackerEvents

    public void SetTextContentFromUI(string uiText)
    {
        // TextContent is not set here. It follows when the text component marks its vertices dirty
        // and the subscription re-reads the field.
        assetInputField.text = uiText;
    }

    public void SetFontStyleFromInspector(int fontStyle)
    {
        // Index 0 selects Normal and 1 selects Bold; any other value leaves the style unchanged.
        switch (fontStyle)
        {
            case 0:
                assetInputField.textComponent.fontStyle = FontStyles.Normal;
                break;
            case 1:
                assetInputField.textComponent.fontStyle = FontStyles.Bold;
                break;
            default:
                break;
        }
    }

    public void SetFontAssetFromInspector(TMP_FontAsset fontAsset)
    {
        assetInputField.fontAsset = fontAsset;
    }

    public void SetColorFromInspector(Color c)
    {
        assetInputField.textComponent.color = c;
    }

    public void SetFontSizeFromInspector(int size)
    {
        assetInputField.pointSize = size;
    }

    public void RestoreFontSize()
    {
        // This is a plain assignment, so unlike RestoreColorProperty it notifies subscribers only
        // when the truncated size differs from FontSize.
        FontSize.Value = (int)assetInputField.pointSize;
    }

    public void SetAlignFromInspector(TextAlignmentOptions textAlignmentOptions)
    {
        assetInputField.textComponent.alignment = textAlignmentOptions;
    }

    public void RestoreColorProperty()
    {
        // Forces a notification, so a bound color field redraws even if TextColor already holds
        // this color.
        TextColor.SetValueAndForceNotify(assetInputField.textComponent.color);
    }

    // -145% -20% 가 되는 버그 임시적 픽스
    private void FixTextPositionOnSubmit(string text)
    {
        assetInputField.textComponent.rectTransform.offsetMin = Vector2.zero;
        assetInputField.textComponent.rectTransform.offsetMax = Vector2.zero;
    }

    #endregion
}
