/*
 * Lays projects out as a grid. LoadData splits the models into rows of numberOfCellsPerRow and
 * pads the last row with nulls. Each row is one scroller cell, a ProjectListSectionView that gets
 * its whole row. A click comes back as a row and position pair, which OnClickCellView looks up in
 * the same rows to raise OnClickProject with the model. Configuration must run, or at least
 * LoadData must, before the scroller asks for cells, since GetCellView indexes the rows directly.
 */
using EnhancedUI.EnhancedScroller;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using VallerioXR.Place;
using Vallerio;
using Space = VallerioXR.Place.Space;
using ContentStudio;

/// <summary>
/// Wraps either a Space or a Place and copies title and thumbnail from whichever one built it.
/// </summary>
public class ProjectListViewModel
{
    public string title;
    public string thumbnailURL;
    public string lastSavedDate;

    public Space space
    {
        get; private set;
    }

    public Place Place
    {
        get; private set;
    }

    /// <summary>
    /// Map에 있는 스폿 정보
    /// </summary>
    public List<Spot> Spots
    {
        get; private set;
    } = new List<Spot>();

    public ProjectListViewModel(Space space, string lastSavedDate = "")
    {
        this.space = space;
        title = space.name;
        thumbnailURL = space.imageUrl;
        this.lastSavedDate = lastSavedDate;

        Place = null;
        // The Space constructor nulls Spots; the Place constructor keeps the empty list and leaves
        // space null.
        Spots = null;
    }

    public ProjectListViewModel(Place place, string lastSavedDate = "")
    {
        Place = place;
        // Only the ko field of placeName becomes the title.
        title = place.placeName.ko;
        thumbnailURL = place.placeMapUrl;
        this.lastSavedDate = lastSavedDate;
    }

    public void ConfigSpots(List<Spot> spots)
    {
        Spots = spots;
    }
}

public class ProjectListView : MonoBehaviour, IEnhancedScrollerDelegate
{
    [SerializeField]
    private EnhancedScroller scroller;
    [SerializeField]
    private EnhancedScrollerCellView cellViewPrefab;

    [SerializeField]
    private TextMeshProUGUI mapCount;

    public Action<ProjectListViewModel> OnClickProject;

    private Canvas canvas;

    /// <summary>
    /// Row width used by the grouping in LoadData, the row count, the row numbering and cell
    /// naming.
    /// </summary>
    private int numberOfCellsPerRow = 4;

    /// <summary>
    /// Despite its name, each inner list is one row of models.
    /// </summary>
    List<List<ProjectListViewModel>> columns = new List<List<ProjectListViewModel>>();

    private List<ProjectListViewModel> models = new List<ProjectListViewModel>();


    StringBufferSO StringBufferSO => ScriptableSingleton<StringBufferSO>.Instance;

    string proejctListViewCounter => StringBufferSO.GetBuffer(StringBufferType.ProjectListViewCounter);

    private void Awake()
    {
        scroller.Delegate = this;
        canvas = GetComponentInParent<Canvas>();
    }

    public void Configuration(List<ProjectListViewModel> model)
    {
        this.models = model;

        // The counter format gets one argument, the model count, which is 0 for a null list.
        mapCount.text = string.Format(proejctListViewCounter, model?.Count ?? 0);

        LoadData();
    }

    void LoadData()
    {
        columns?.Clear();
        int lastSectionIndex = 0;
        models?.Select((value, index) => new { index, value })
            .ToList()
            .ForEach(e =>
            {
                // Integer division already floors, so index 5 with 4 per row gives row 1; Floor
                // and CeilToInt leave that value unchanged.
                int sectionNumber = Mathf.CeilToInt(Mathf.Floor(e.index / numberOfCellsPerRow));
                // Indexes arrive in order, so a new row is needed only when the computed row
                // passes the last one.
                if (sectionNumber > columns.Count - 1)
                {
                    columns.Add(new List<ProjectListViewModel>());
                }

                columns[sectionNumber].Add(e.value);
                lastSectionIndex = sectionNumber;
            });

         // 마지막 섹션에 영역이 남으므로 기본 객체로 채움
        if (columns.Count > lastSectionIndex)
        {
            for (int i = columns[lastSectionIndex].Count; i < numberOfCellsPerRow; i++)
            {
                columns[lastSectionIndex].Add(null);
            }
        }

        scroller.ReloadData();
    }

    private void OnClickCellView(int sectionIndex, int cellIndex)
    {
        // A negative cell index is ignored.
        if(cellIndex < 0)
        {
            return;
        }

        OnClickProject?.Invoke(columns[sectionIndex][cellIndex]);
    }

    public void ReloadScroller()
    {
        // Reloads while keeping the current scroll position.
        scroller.ReloadData(scroller.NormalizedScrollPosition);
    }

    #region EnhancedScrollerDelegate_Methods
    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        if (models == null) return 0;
        // For 6 models this gives ceil(1.5) = 2, matching the row count that LoadData built.
        return Mathf.CeilToInt((float)models.Count / (float)numberOfCellsPerRow);
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return 226f;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        ProjectListSectionView cellView = scroller.GetCellView(cellViewPrefab) as ProjectListSectionView;

        // NOTE: 원본은 ‘dataIndex = Section Index, cellIndex = child Index'인 구조로 사용 했으나,
        // 열(가로 갯수)가 다른 각 섹션간 리사이클이 발생할 수 있는 구조이므로 모든 셀에 column 정보도 넣어주어야 하는 상황임.
        int initIndex = dataIndex * numberOfCellsPerRow;
        // Row 2 is named "Cell 8 to 11".
        cellView.name = "Cell " + initIndex.ToString() + " to " + (initIndex + numberOfCellsPerRow - 1).ToString();
        // Passes the whole padded row, and the section view hides its null slots.
        cellView.Configuration(dataIndex, columns[dataIndex]);
        // This is reassigned because recycled rows keep the delegate of their last use.
        cellView.OnClickView = OnClickCellView;


        var horizontalLayoutGroup = cellView.GetComponent<HorizontalLayoutGroup>();
        // Buttons keep their own width instead of stretching across the row.
        horizontalLayoutGroup.childForceExpandWidth = false;
        
        return cellView;
    }

    public EnhancedScrollerCellView GetCellViewInScroller(int rowIndex)
    {
        // Looks a cell up by row index, not by model index.
        return scroller.GetCellViewAtDataIndex(rowIndex);
    }


    #endregion

}
