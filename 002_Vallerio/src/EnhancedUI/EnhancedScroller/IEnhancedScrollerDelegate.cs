namespace EnhancedUI.EnhancedScroller
{
    /// <summary>
    /// This defines the methods that the IEnhancedScrollerDelegate.
    /// </summary>
    public interface IEnhancedScrollerDelegate
    {
        /// <summary>
        /// Gets the number of cells in the scroller.
        /// </summary>
        /// <returns>The number of cells.</returns>
        /// <param name="scroller">The scroller requesting the data.</param>
        int GetNumberOfCells(EnhancedScroller scroller);

        /// <summary>
        /// Gets the width of a cell. NOTE: This is the cell size if the
        /// scroller is a horizontal scroller. If it is a vertical scroller,
        /// the returned value will be treated as the cell height.
        /// </summary>
        /// <returns>The cell width.</returns>
        /// <param name="scroller">The scroller requesting the data.</param>
        /// <param name="dataIndex">The index of the data that the scroller is requesting.</param>
        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);

        /// <summary>
        /// Gets the prefab for a cell.
        /// </summary>
        /// <returns>The cell prefab.</returns>
        /// <param name="scroller">The scroller requesting the data.</param>
        /// <param name="dataIndex">The index of the data that the scroller is requesting.</param>
        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }
}
