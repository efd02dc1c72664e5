/*
 * Scroller cell showing one project's name, date and thumbnail, taken either from a locally saved
 * layer preference or from a published response. Clicks are reported through OnClickCell with the
 * cell's dataIndex.
 */
using EnhancedUI.EnhancedScroller;
using Vallerio.SpaceMaker.Authoring;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MyProjectListCell : EnhancedScrollerCellView
{
    [SerializeField]
    private RawImage thumbnailImage;
    [SerializeField]
    private Sprite placeholderImage;
    [SerializeField]
    private TextMeshProUGUI projectNameTMP;
    [SerializeField]
    private TextMeshProUGUI lastUpdateTMP;
    [SerializeField]
    private StudioTokenManager tokenManager;
    [SerializeField]
    private Button cellButton;

    public Action<int> OnClickCell;

    private void Awake()
    {
        cellButton.onClick.AddListener(() =>
        {
            // dataIndex is read at click time, so a recycled cell reports the row it currently
            // shows.
            OnClickCell.Invoke(dataIndex);
        });
    }

    private void OnDestroy()
    {
        cellButton.onClick.RemoveAllListeners();
    }

    public void Configuration(SpaceLayerPreference model, Texture2D thumbnailTexture)
    {
        projectNameTMP.text = model.spaceName;
        // A missing savedDate leaves the text null; saved dates are shown in white, while
        // published ones below are green.
        lastUpdateTMP.text = model.savedDate?.ToLocalTime().ToString("yyyy-MM-dd HH:mm");
        lastUpdateTMP.color = Color.white;
        thumbnailImage.texture = thumbnailTexture != null ? thumbnailTexture : placeholderImage.texture;
    }

    public void Configuration(SpacePlusResponse model, Texture2D thumbnailTexture)
    {
        System.DateTime date;
        // If publishedAt fails to parse, date keeps its default value and that value is what gets
        // shown.
        DateTime.TryParse(model.publishedAt, out date);
        var localDate = date.ToLocalTime();

        projectNameTMP.text = model.themeName;
        lastUpdateTMP.text = localDate.ToString("yyyy-MM-dd HH:mm");
        lastUpdateTMP.color = ColorsSO.Object.CS_Green;
        thumbnailImage.texture = thumbnailTexture != null ? thumbnailTexture : placeholderImage.texture;
    }
}
