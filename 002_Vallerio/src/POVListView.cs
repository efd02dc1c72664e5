/*
 * Feeds an EnhancedScroller with one 32-unit cell per PovController, and tracks a selected index
 * and a starting-point index. Cells read both indexes when they are built, so each change reloads
 * the scroller at its current scroll position. The update methods always store the index but skip
 * scroller work while inactive, and OnEnable catches up. A cell click selects that row and reports
 * its PovController through OnSelectedPovController.
 */
using System;
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

public class POVListView : MonoBehaviour, IEnhancedScrollerDelegate
{
    [SerializeField] Button dotButton;
    [SerializeField] EnhancedScroller scroller;
    [SerializeField] EnhancedScrollerCellView assetsInfoCellViewPrefab;

    public Action OnClickCloseButton;
    public Action<PovController> OnSelectedPovController;

    List<PovController> povs = new List<PovController>();

    /// <summary>
    /// -1 matches no data index, so no cell is highlighted or marked as the start.
    /// </summary>
    private int selectedIndex = -1;
    private int startedPOVIndex = -1;

    public void Awake()
    {
        scroller.Delegate = this;
        // Reloading whenever tweening starts or stops rebuilds the visible cells so their
        // highlight and start marker match the stored indexes.
        scroller.scrollerTweeningChanged = ScrollerTweeningChangedDelegate;
    }

    public void Start()
    {
        // Expects a VerticalLayoutGroup on the scroller's container.
        var layout = scroller.Container.GetComponent<VerticalLayoutGroup>();

        layout.padding.left = 8;
        layout.padding.right = 16;
        layout.childForceExpandHeight = false;

        dotButton.onClick.AddListener(() =>
        {
            OnClickCloseButton?.Invoke();
        });
    }

    void OnEnable()
    {
        // The container can still be null on the first enable, before the scroller is set up.
        if(scroller?.Container == null)
            return;
        
        // Reload, jump to the selected row, then reload at the new position so the cells built
        // there show the current state.
        scroller.ReloadData();
        scroller.JumpToDataIndex(selectedIndex);
        scroller.ReloadData(scroller.NormalizedScrollPosition);
    }

    void OnDestroy()
    {
        dotButton.onClick.RemoveAllListeners();
    }

    public void Configuration(List<PovController> povs, int currentPositionPOVIndex)
    {
        selectedIndex = currentPositionPOVIndex;
        // Keeps the caller's list by reference; a later change to it shows on the next reload.
        this.povs = povs;
        scroller.ReloadData();
        scroller.JumpToDataIndex(currentPositionPOVIndex);
    }

    public void ChangedPOVIndex(int povIndex)
    {
        this.selectedIndex = povIndex;
        // While hidden, only the index is stored; OnEnable jumps to it later.
        if (gameObject.activeSelf == false)
        {
            return;
        }
        
        scroller.JumpToDataIndex(povIndex);
        scroller.ReloadData(scroller.NormalizedScrollPosition);
    }

    /// <summary>
    /// Same steps as ChangedPOVIndex.
    /// </summary>
    public void MoveCurrentPOVAt(int povIndex)
    {
        this.selectedIndex = povIndex;
        if (gameObject.activeSelf == false)
        {
            return;
        }
        
        scroller.JumpToDataIndex(povIndex);
        scroller.ReloadData(scroller.NormalizedScrollPosition);
    }

    public void SetStartedPOV(int index)
    {
        startedPOVIndex = index;
        // The new starting point also becomes the selected row.
        selectedIndex = index;

        if (gameObject.activeSelf == false)
        {
            return;
        }

        scroller.JumpToDataIndex(index);
        scroller.ReloadData(scroller.NormalizedScrollPosition);
    }
    
    #region Scroller Override
    
    public int GetNumberOfCells(EnhancedScroller scroller) 
    {
        return povs.Count;
    }
    
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return 32f;
    }
    
    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        // The prefab must carry a POVListCellView for this cast to give a cell.
        var cell = scroller.GetCellView(assetsInfoCellViewPrefab) as POVListCellView;
        cell.dataIndex = dataIndex;
        cell.Configuration(selectedIndex == dataIndex, startedPOVIndex == dataIndex);
        // Set on every build because recycled cells may have been configured by an earlier row.
        cell.OnClickCell = OnClickGoButton;
        return cell;
    }
    
    public void ScrollerTweeningChangedDelegate(EnhancedScroller scroller, bool tweening) {
        scroller.ReloadData(scroller.NormalizedScrollPosition);
    }
    #endregion
    
    void OnClickGoButton(int dataIndex)
    {
        selectedIndex = dataIndex;
        // Reloading moves the highlight to the clicked row.
        OnSelectedPovController?.Invoke(povs[dataIndex]);
        scroller.ReloadData(scroller.NormalizedScrollPosition);
    }
}
