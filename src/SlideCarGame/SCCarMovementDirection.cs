namespace SlideCarGame
{
    /// <summary>
    /// An axis, not a signed direction: moving left or right are both Horizontal.
    /// </summary>
    public enum SCCarMovementDirection
    {
        Horizontal,
        Vertical
    }
}
