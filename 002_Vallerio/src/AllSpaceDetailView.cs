/*
 * Lists places in an EnhancedScroller and opens a nested space panel for the one picked.
 * Configuration must run before Start, because Start reads the stored resource to set the title
 * and seed the path bar. A tapped cell sends its index through OnSelectedCell, and this view turns
 * that index into the Place posted on OnSelectedPlace. The owner then fetches the spots and calls
 * SetSpotResource, which shows the child panel. The panel's Edit and Explore taps post the action
 * both here and on the injected SpaceViewModel.
 */
using System;
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using VallerioUtils;
using VallerioXR.Place;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class AllSpaceDetailView : DetailView, IEnhancedScrollerDelegate
{
    public enum SpaceDetailAction
    {
        None,
        FurtherActions,
        Explore,
        Edit,
    }

    [Header("Child MonoBehaviour")]
    [SerializeField]
    private EnhancedScroller spaceScrollView;

    [SerializeField]
    private GameObject allSpaceScrollCellPrefab;

    private DetailViewResource detailViewResource;

    private List<Place> places;

    /// <summary>
    /// One instance is made from the prefab in Start and passed to the scroller's GetCellView as
    /// the template it recycles rows from.
    /// </summary>
    private AllSpaceScrollCell allSpaceScrollCell;

    private SpaceDetailView spaceDetailView;

    private readonly Event<int?> OnSelectedCell = new(null);
    public readonly Event<SpaceDetailAction> OnSpaceDetailAction = new(SpaceDetailAction.None);
    public readonly Event<Place> OnSelectedPlace = new(null);

    [DI(scope: DIScope.Studio, component: DIComponent.StudioScene)]
    // ViewModel Properties
    private SpaceViewModel spaceViewModel { get; }

    public void Start()
    {
        var title = detailViewResource.title;
        var tag = detailViewResource.tag;

        SetViewConfig(0, title);
        ProjectPathView.Configuraion(new List<DetailView> { this }, tag);
        spaceScrollView.Delegate = this;
        // The child panel must be active at this point, since GetComponentInChildren without
        // includeInactive skips inactive objects. It is hidden right after.
        spaceDetailView = GetComponentInChildren<SpaceDetailView>();
        spaceDetailView.gameObject.SetActive(false);
        allSpaceScrollCell = Instantiate(allSpaceScrollCellPrefab).GetComponent<AllSpaceScrollCell>();
        EventBinding();
    }

    private void OnDisable()
    {
        if (spaceDetailView != null)
            spaceDetailView.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        OnSelectedCell.RemoveAllObserver(this);
    }

    public void Configuration(DetailViewResource detailViewResource)
    {
        this.detailViewResource = detailViewResource;
    }

    public void SetPlaces(List<Place> places)
    {
        this.places = places;
        spaceScrollView.ReloadData();
    }

    public void SetSpotResource(Place spotSO, Place place, List<Spot> spots)
    {
        var placeTag = OnSelectedCell.Value.Value;
        var title = place.placeName.ko;

        // The list holds only this view, so the child appends itself and takes view tag 1, one
        // step past this page's 0.
        spaceDetailView.Configuration(placeTag, title, new() { this });
        spaceDetailView.gameObject.SetActive(true);
        // The true argument lets the lookup find the floor selector even while it is inactive.
        spaceDetailView.GetComponentInChildren<FloorSelectionButton>(true).ConfigureList(spots);
    }

    private void EventBinding()
    {
        OnSelectedCell.AddObserver(this, cellIndex =>
        {
            // Skips the initial null value.
            if (!cellIndex.HasValue) return;

            Debug.Log($"Selected CellIndex : {cellIndex}");
            // The index is used directly on places, so places must still be the list the rows were
            // built from.
            OnSelectedPlace.Post(places[cellIndex.Value]);
        });

        spaceDetailView.OnTapEditButton = () =>
        {
            spaceDetailView.ShowSpaceView();
            OnSpaceDetailAction.Post(SpaceDetailAction.Edit);
            spaceViewModel.OnSpaceDetailAction.Post(SpaceDetailAction.Edit);
        };

        spaceDetailView.OnTapExploreButton = () =>
        {
            spaceDetailView.ShowSpaceView();
            OnSpaceDetailAction.Post(SpaceDetailAction.Explore);
            spaceViewModel.OnSpaceDetailAction.Post(SpaceDetailAction.Explore);
        };
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        // Before SetPlaces runs, the scroller shows zero rows.
        return places == null ? 0 : places.Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Every row has the same fixed size of 100 along the scroll axis.
        return 100;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        var cell = scroller.GetCellView(allSpaceScrollCell) as AllSpaceScrollCell;
        cell.dataIndex = cellIndex;
        cell.Configuraion(places[cellIndex], OnSelectedCell);

        return cell;
    }
}
