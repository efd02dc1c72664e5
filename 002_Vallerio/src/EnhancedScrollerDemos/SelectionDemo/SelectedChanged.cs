using EnhancedUI.EnhancedScroller;

namespace EnhancedScrollerDemos.SelectionDemo
{
    /// <summary>
    /// Delegate used to notify when a cell has been selected or unselected.
    /// </summary>
    /// <param name="val">If set to <c>true</c> val.</param>
    public delegate void SelectedChangedDelegate(bool val);

    /// <summary>
    /// Delegate used to notify when a cell has been selected or unselected.
    /// </summary>
    /// <param name="cellView">Cell view.</param>
    public delegate void SelectedDelegate(EnhancedScrollerCellView cellView);
}
