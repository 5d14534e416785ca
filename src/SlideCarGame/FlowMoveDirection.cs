namespace SlideCarGame
{
    /// <summary>
    /// Direction from one cell to a neighbour; Invalid when the two cells are not in line.
    /// </summary>
    public enum FlowMoveDirection
    {
        Invalid,
        FromBottomToTop,
        FromTopToBottom,
        FromLeftToRight,
        FromRightToLeft
    }
}
