/*
 * Acts as a scroller cell whose button reports cellTag through OnClick. Clicks are dropped while
 * cellTag has no value, and the listener is removed when the cell is destroyed.
 */
using System;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ToolBoxGridModelCellView : EnhancedScrollerCellView
{
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private Image image;
    [SerializeField] private Button button;

    private int? cellTag;

    public Action<int> OnClick;

    void Awake()
    {
        button.onClick.AddListener(() =>
        {
            if (cellTag != null)
            {
                OnClick?.Invoke(cellTag.Value);
            }
        });
    }

    private void OnDestroy()
    {
        button.onClick.RemoveAllListeners();
    }
}
