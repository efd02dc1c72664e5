/*
 * One row of the POV scroller list. It shows a 1-based "Point N" label, a highlight colour when
 * selected, and a start marker with mint text for the starting point. Clicking it reports the
 * cell's data index, and the search methods hide or show the row.
 */
using System;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class POVListCellView : EnhancedScrollerCellView, ISearchable
{
    [SerializeField] Button bgButton;
    [SerializeField] Image bgImage;
    [SerializeField] TextMeshProUGUI titleTMP;
    [SerializeField] Button button;
    [SerializeField] Image setStartImage;
    
    public Action<int> OnClickCell;
    
    ColorsSO csColor => ColorsSO.Object;

    void Start()
    {
        button.onClick.AddListener(() =>
        {
            // dataIndex is read when clicked, because the scroller recycles cells and sets a new
            // dataIndex on reuse.
            OnClickCell?.Invoke(dataIndex);
        });
    }

    void OnDestroy()
    {
        button.onClick.RemoveAllListeners();
    }

    public void Configuration(bool isSelected, bool isSetStarted)
    {
        var colors = bgButton.colors;
        // Normal, pressed and selected states share one colour, so pressing does not change the
        // row's look.
        var wantedColor = isSelected ? csColor.CS_Primary : csColor.CS_Gray900;
        colors.normalColor = wantedColor;
        colors.pressedColor = wantedColor;
        colors.selectedColor = wantedColor;
        bgButton.colors = colors;
        setStartImage.gameObject.SetActive(isSetStarted);
        // dataIndex 0 shows "Point 1".
        titleTMP.text = $"Point {dataIndex + 1}";
        titleTMP.color = isSetStarted ? csColor.Mint_300 : csColor.CS_White;
    }

    public void Found(bool isFound)
    {
        this.gameObject.SetActive(isFound);
    }

    /// <summary>
    /// Search matches against the visible label, so a query compares with "Point N".
    /// </summary>
    public string GetName()
    {
        return titleTMP.text;
    }

    public void StopSearching()
    {
        this.gameObject.SetActive(true);
    }
}
