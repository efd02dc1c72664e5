namespace EnhancedScrollerDemos.GridSelection
{
    /// <summary>
    /// Called when a cell selection has changed.
    /// </summary>
    /// <param name="val">If set to <c>true</c> val.</param>
    public delegate void SelectedChangedDelegate(bool val);

    /// <summary>
    /// Called when a cell has been selected or unselected.
    /// </summary>
    /// <param name="rowCellView">Row cell view.</param>
    public delegate void SelectedDelegate(RowCellView rowCellView);
}
