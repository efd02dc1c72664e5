/*
 * Shows asset metadata in a scroller, filtered by a category dropdown, and loads one thumbnail
 * sprite per asset in the background. Configuration resets the caches and fills the dropdown with
 * "All" plus each category. It then shows every asset and starts LoadThumbNails, which reloads the
 * scroller when it finishes so cells pick up their sprites. The dropdown calls LoadAssetMeta to
 * swap catalogMetas and filterThumbnails, and GetNumberOfCells and GetCellView read both. A
 * clicked cell's index is resolved against catalogMetas and passed to OnSelectedAsset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using EnhancedUI.EnhancedScroller;
using Vallerio.SpaceMaker.Authoring;
using ResourceManagerSystem.Service;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.ResourceManagement.AsyncOperations;
using Debug = UnityEngine.Debug;
using TMPro;
using UnityEngine.ResourceManagement.ResourceLocations;
using Rect = UnityEngine.Rect;

public class InventoryView : MonoBehaviour, IEnhancedScrollerDelegate
{
    [SerializeField] private EnhancedScroller scroller;
    [SerializeField] private StudioResourceManager resourceManager;
    [SerializeField] private EnhancedScrollerCellView assetsInfoCellViewPrefab;
    [SerializeField] private TMP_Dropdown dropDown;
    [SerializeField] private SearchBehaviour searchBehaviour;

    public Action<AddressableAssetMetaResponse> OnSelectedAsset;
    private const string categoryAll = "All";
    /// <summary>
    /// Sprites are grouped by category key, and each sprite is named after its asset id so
    /// GetThumbnail can find it.
    /// </summary>
    private readonly Dictionary<string, List<Sprite>> thumbnails = new Dictionary<string, List<Sprite>>();
    private Dictionary<string, List<AddressableAssetMetaResponse>> assetMetaByCategory;
    private List<AddressableAssetMetaResponse> catalogMetas = new List<AddressableAssetMetaResponse>();
    private List<Sprite> filterThumbnails = new List<Sprite>();
    private CancellationTokenSource cancelToken;

    public void Awake()
    {
        // Set in Awake so the delegate is in place before Configuration triggers ReloadData.
        scroller.Delegate = this;
    }

    public void Start()
    {
        // The scroller container must carry a VerticalLayoutGroup, or GetComponent returns null
        // and this line throws.
        scroller.Container.GetComponent<VerticalLayoutGroup>().spacing = 8;
        searchBehaviour.Init(scroller.Container);
        scroller.Container.GetComponent<VerticalLayoutGroup>().childForceExpandHeight = false;
    }

    private void OnDestroy()
    {
        if (cancelToken != null && !cancelToken.IsCancellationRequested)
        {
            cancelToken.Cancel();
        }
    }

    public void Configuration(Dictionary<string, List<AddressableAssetMetaResponse>> assetByCategory)
    {
        // The same source is checked by the loader after each asset and cancelled by OnDestroy.
        cancelToken = new CancellationTokenSource();
        thumbnails.Clear();
        catalogMetas.Clear();
        filterThumbnails.Clear();
        assetMetaByCategory = assetByCategory;
        dropDown.options.Clear();
        var allOption = new TMP_Dropdown.OptionData(categoryAll);
        dropDown.options.Add(allOption);
        foreach (var category in assetByCategory.Keys)
        {
            var option = new TMP_Dropdown.OptionData()
            {
                text = category
            };
            dropDown.options.Add(option);
        }

        dropDown.onValueChanged.RemoveListener(OnDropDownValueChanged);
        dropDown.onValueChanged.AddListener(OnDropDownValueChanged);
        LoadAssetMeta();
        LoadThumbNails(cancelToken).Forget();
    }

    public void LoadAssetMeta(string categoryName = "")
    {
        var assetMetas = this.assetMetaByCategory;
        // An empty name flattens every category in dictionary order. Any other name must be a key
        // of assetMetaByCategory, and that category's own list is used directly.
        if (string.IsNullOrEmpty(categoryName))
        {
            catalogMetas = assetMetas.SelectMany((meta => meta.Value)).ToList();
            filterThumbnails = thumbnails.SelectMany((sprite => sprite.Value)).ToList();
        }
        else
        {
            catalogMetas = assetMetas[categoryName];
            filterThumbnails = thumbnails.TryGetValue(categoryName, out var sprites) ? sprites : new List<Sprite>();
        }

        scroller.ReloadData();
        // The search runs again after the reload so the current query hides or shows the newly
        // built cells.
        searchBehaviour.InvokeSearch();
    }

    public void OnDropDownValueChanged(int optionIndedx)
    {
        var outItem = dropDown.options[optionIndedx].text;
        // The "All" option maps to the empty name, which LoadAssetMeta treats as every category.
        this.LoadAssetMeta(outItem == categoryAll ? "" : outItem);
    }

    private async UniTask LoadThumbNails(CancellationTokenSource cancelToken)
    {
        thumbnails.Clear();
        // Assets load one at a time. Cancellation is only checked after each asset finishes or
        // fails, so a destroy stops the loop at the next check.
        foreach (var assetMeta in assetMetaByCategory)
        foreach (var meta in assetMeta.Value)
        {
            try
            {
                await LoadThumbnil(assetMeta.Key, meta);
                if (cancelToken.IsCancellationRequested)
                {
                    return;
                }
            }
            catch (Exception e)
            {
                // A failed asset is logged and skipped, so one broken thumbnail does not stop the
                // rest.
                if (cancelToken.IsCancellationRequested)
                {
                    return;
                }

                Debug.Log(e);
            }
        }

        // This list now holds every category's sprites even if one category is selected. Because
        // GetThumbnail matches by id, visible cells still find their own sprite.
        filterThumbnails = thumbnails.SelectMany((sprite => sprite.Value)).ToList();
        this.cancelToken = null;
               // The load can finish after the scroller is destroyed, so Unity's null check guards
               // the reload.
               if(scroller!=null)
            scroller.ReloadData();
    }

    private void OnClickCellView(int tapCellIndex)
    {
        // tapCellIndex is a data index into the current filtered list, so it picks the asset shown
        // in that row.
        OnSelectedAsset?.Invoke(catalogMetas[tapCellIndex]);
    }

    private async UniTask LoadThumbnil(string categoryName, AddressableAssetMetaResponse assetMeta)
    {
        // Assets without resources keep no thumbnail and their cells show the placeholder.
        if (assetMeta.resources.Count() <= 0)
        {
            return;
        }

        var assetUri = assetMeta.resources.First().catalogUri;
        var locations = await this.resourceManager.LoadAddressableLocations<Texture2D>(assetUri);
        // The match is a case-insensitive substring test on the primary key, and the first
        // matching location wins.
        var thumbnailLocation = locations.Where(loc => loc.PrimaryKey.ToLower().Contains("thumbnail"))
            .FirstOrDefault();

        if (thumbnailLocation == null)
        {
            return;
        }

        var thumbnailTexture =
            await this.resourceManager.LoadAddressableAsset<Texture2D>(thumbnailLocation, progress => {});

        if (thumbnailTexture == null)
        {
            return;
        }


        // The sprite covers the whole texture with a centred pivot.
        var rect = new Rect(0, 0, thumbnailTexture.width, thumbnailTexture.height);
        var tmp = Sprite.Create(thumbnailTexture, rect,
            new Vector2(0.5f, 0.5f));
        // For example, asset id 42 gives the sprite name "42", which is the string GetThumbnail
        // compares against.
        tmp.name = $"{assetMeta.id}";

        bool hasCategory = thumbnails.ContainsKey(categoryName);
        if (hasCategory)
        {
            thumbnails.TryGetValue(categoryName, out var item);
            item.Add(tmp);
        }
        else
        {
            thumbnails.Add(categoryName, new List<Sprite> { tmp });
        }
    }

    private bool ValidateOS(ContainerMeta containerMeta, string targetOS)
    {
        return containerMeta.name.Equals(targetOS);
    }


    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        if(this.catalogMetas == null) return 0;
        return catalogMetas.Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Every row has the same fixed height of 32.
        return 32;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        var cellView = scroller.GetCellView(assetsInfoCellViewPrefab) as AssetInfoCellView;
        var thumbnail = GetThumbnail(catalogMetas[dataIndex].id);
        cellView.Configuration(catalogMetas[dataIndex], thumbnail);
        // A recycled cell may have been hidden by a search, so it is reactivated. Its click
        // callback is reassigned on every reuse.
        cellView.gameObject.SetActive(true);
        cellView.OnClickCell = OnClickCellView;
        return cellView;
    }

    private Sprite GetThumbnail(int dataId)
    {
        // Returns null when no sprite with that id has loaded yet, which makes the cell fall back
        // to its placeholder.
        return filterThumbnails.Where((image => $"{dataId}" == image.name)).FirstOrDefault();
    }
}
