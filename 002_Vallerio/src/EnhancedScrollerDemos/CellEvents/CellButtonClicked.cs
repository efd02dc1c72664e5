namespace EnhancedScrollerDemos.CellEvents
{
    /// <summary>
    /// Delegate that is called from the cell when its button is clicked. This
    /// one will pass an integer.
    /// </summary>
    /// <param name="value">Value.</param>
    public delegate void CellButtonIntegerClickedDelegate(int value);

    /// <summary>
    /// Delegate that is called from the cell when its button is clicked. This
    /// one will pass a string.
    /// </summary>
    /// <param name="value">Value.</param>
    public delegate void CellButtonTextClickedDelegate(string value);
}
