namespace SlideCarGame
{
    /// <summary>
    /// Axis a cube slides along. The drag code says X and Y, the slide limits say Horizontal;
    /// both names of an axis are the same value.
    /// </summary>
    public enum CubeMoveAxis
    {
        X = 0,
        Y = 1,
        Horizontal = X
    }
}
