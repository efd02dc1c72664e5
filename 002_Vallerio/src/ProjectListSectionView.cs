/*
 * A single scroller row holding ToProjectButton children. The buttons are created on the first
 * Configuration call and reused by later calls. Configuration shows one button per non-null entry
 * and hides the rest. A click reports the row's section index and the button's position through
 * OnClickView, so the owner can map it back to a model.
 */
using EnhancedUI.EnhancedScroller;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class ProjectListSectionView : EnhancedScrollerCellView
{
    [SerializeField]
    private GameObject toProjectButtonPrefab;

    private List<ToProjectButton> buttons = new List<ToProjectButton>();

    /// <summary>
    /// Set by Configuration; it must be set before any click, because the click handler reads
    /// .Value.
    /// </summary>
    private int? sectionIndex;

    public Action<int, int> OnClickView;

    private void Awake()
    {
    }

    /// <summary>
    /// Creates buttons only while the list is empty. For example, a first call with 4 creates 4
    /// buttons, and a later call with 6 adds none.
    /// </summary>
    private void Instantiate(int count)
    {
        if (buttons.Count > 0)
        {
            return;
        }

        for(int i = 0; i < count; i++)
        {
            var prefab = UnityEngine.Object.Instantiate(toProjectButtonPrefab, transform);
            var script = prefab.GetComponent<ToProjectButton>();
            buttons.Add(script);

            // The closure reads the sectionIndex field at click time, so a recycled row reports
            // its current section.
            script.OnClickButton = (index) =>
            {
                OnClickView?.Invoke(sectionIndex.Value, index);
            };
        }

        
    }

    public void Configuration(int sectionIndex, List<ProjectListViewModel> cellData)
    {
        this.sectionIndex = sectionIndex;
        // The last valid data index; an empty list gives -1, which hides every button.
        var cellIndexCount = cellData.Count - 1;

        Instantiate(cellData.Count);
        buttons.Select((value, index) => new { index, value })
            .ToList()
            .ForEach(e =>
            {
                // Extra buttons beyond the data are hidden.
                if(e.index > cellIndexCount)
                {
                    e.value.gameObject.SetActive(false);
                    return;
                }

                var data = cellData[e.index];

                // Null padding slots are hidden.
                if (data == null)
                {
                    e.value.gameObject.SetActive(false);
                    return;
                }

                e.value.gameObject.SetActive(true);
                e.value.Configuration(e.index,data.thumbnailURL,data.title, data.lastSavedDate);
            });
    }

}
