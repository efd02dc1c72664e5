/*
 * Displays one asset row in the scroller, showing the asset name and a thumbnail. A click reports
 * the cell's dataIndex through OnClickCell. Search matches against the title text, then shows or
 * hides the whole cell, and StopSearching shows it again.
 */
using EnhancedUI.EnhancedScroller;
using System;
using Vallerio.SpaceMaker.Authoring;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

public class AssetInfoCellView : EnhancedScrollerCellView, ISearchable
{
    [SerializeField] private Image thumbnailImage;
    [SerializeField] private Sprite placeholderImage;
    [SerializeField] private TextMeshProUGUI titleTMP;
    [SerializeField] private Button button;

    public Action<int> OnClickCell;

    private void Start()
    {
        button.onClick.AddListener(() => { OnClickCell?.Invoke(dataIndex); });
    }

    private void OnDestroy()
    {
        button.onClick.RemoveAllListeners();
    }

    public void Configuration(AddressableAssetMetaResponse assetMeta, Sprite sprite)
    {
        titleTMP.text = assetMeta.name;
        // A null sprite means no thumbnail has loaded yet, so the prefab's placeholder is shown
        // instead.
        thumbnailImage.sprite = sprite != null ? sprite : placeholderImage;
    }

    public void Found(bool isFound)
    {
        gameObject.SetActive(isFound);
    }

    public string GetName()
    {
        return titleTMP.text;
    }

    public void StopSearching()
    {
        gameObject.SetActive(true);
    }
}
