/*
 * Keeps UI-side state and passes requests on to the view through callbacks. A grid can be created
 * only once, and later CreateGrid calls are logged and ignored.
 */
using System;
using UniRx;
using UnityEngine;

namespace ContentStudio
{
public class UIViewModel : Injector
{
    internal Action<GridInformation> OnCreateGridArea;
    internal Action<int> OnCreateObject;
    internal Action<Transform> OnSelectionObjectChanged;

    private GridInformation gridInformation;
    private int modelCount = 0;
    private bool isCreateGrid = false;

    public int GetModelCount => modelCount;

    private UIViewModel() //view에서 사용할 함수들과  함수에서 처리하는 로직 작성
    {
    }

    /// <summary>
    /// Only stores the count exposed by GetModelCount, and leaves the grid flag as it was.
    /// </summary>
    internal void Start(int modelCount)
    {
        this.modelCount = modelCount;
    }

    internal void CreateGrid(GridInformation gridInfo)
    {
        Debug.Log($"UIViewModel_CreateGrid : {gridInfo}");

        if (isCreateGrid)
        {
            return;
        }

        isCreateGrid = true;

        OnCreateGridArea?.Invoke(gridInfo);
    }

    internal void CreateObject(int objectIndex)
    {
        Debug.Log($"UIViewModel_CreateObject : {objectIndex}");

        // Objects can only be created after a grid exists, so these calls are logged and dropped
        // until then.
        if (isCreateGrid == false)
        {
            return;
        }

        OnCreateObject?.Invoke(objectIndex);
    }

    internal void HierarchyObjectSelected(Transform tr)
    {
        OnSelectionObjectChanged?.Invoke(tr);
    }
}
}
