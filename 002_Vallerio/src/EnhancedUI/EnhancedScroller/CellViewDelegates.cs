namespace EnhancedUI.EnhancedScroller
{
    /// <summary>
    /// Delegate for notification when a cell view has been instantiated
    /// </summary>
    public delegate void CellViewInstantiated(EnhancedScroller scroller, EnhancedScrollerCellView cellView);

    /// <summary>
    /// Delegate for notification when a cell view has been reused
    /// </summary>
    public delegate void CellViewReused(EnhancedScroller scroller, EnhancedScrollerCellView cellView);

    /// <summary>
    /// Delegate used when cell visibility changes (if enabled).
    /// </summary>
    public delegate void CellViewVisibilityChangedDelegate(EnhancedScrollerCellView cellView);

    /// <summary>
    /// Delegate to use when cell is about to be recycled.
    /// </summary>
    public delegate void CellViewWillRecycleDelegate(EnhancedScrollerCellView cellView);
}
