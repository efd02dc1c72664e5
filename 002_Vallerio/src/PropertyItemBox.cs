/*
 * A foldable section for one tracker's properties. ToBind titles it with the tracker type, and the
 * folding toggle shows or hides the content children along with their padding. An optional remove
 * button runs the caller's callback and then OnTapRemoveButton, once per configuration.
 */
using DG.Tweening;

using System;

using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Vallerio.SpaceMaker;

public class PropertyItemBox : MonoBehaviour, IPropertyTrackerBinder
{
    [SerializeField] private Transform content;
    public Transform Content => content;

    [SerializeField] private TMP_Text title;
    public TMP_Text Title => title;

    [SerializeField] private Toggle foldingToggle;
    [SerializeField] private Image toggleGraphic;

    [SerializeField] private Button removeButton;

    private readonly int paddingTop = 12;
    private readonly int paddingBottom = 12;

    public Action OnTapRemoveButton;

    private void Awake()
    {
        foldingToggle.onValueChanged.AddListener(OnClickFoldingToggle);

        // Stays hidden until ConfigRemoveButton marks the box as removable.
        removeButton.gameObject.SetActive(false);
    }

    public void ToBind(PropertyTracker tracker)
    {
        Title.text = tracker.type.ToString();

        if (tracker.type == TrackerType.Text)
        {
            // Text trackers get 12 units of spacing between content rows.
            content.GetComponent<VerticalLayoutGroup>().spacing = 12;
        }
    }

    private void OnClickFoldingToggle(bool isOn)
    {
        // A duration of 0 makes the rotation immediate: 0 degrees when open, 90 on z when folded.
        toggleGraphic.transform.DORotate(isOn ? Vector3.zero : new Vector3(0, 0, 90), 0);
        content.SetActiveAllChildren(isOn);

        // Padding drops to 0 when folded, so the folded content adds no top or bottom space.
        content.GetComponent<VerticalLayoutGroup>().padding.top = isOn ? paddingTop : 0;
        content.GetComponent<VerticalLayoutGroup>().padding.bottom = isOn ? paddingBottom : 0;
    }

    public void ConfigRemoveButton(bool isRemovable, Action OnRemove)
    {
        removeButton.gameObject.SetActive(isRemovable);
        removeButton.onClick.AddListener(() =>
        {
            OnRemove();
            OnTapRemoveButton?.Invoke();
            // The handler removes itself after one click, and each call to ConfigRemoveButton adds
            // another handler.
            removeButton.onClick.RemoveAllListeners();
        });
    }
}
