namespace SlideCarGame
{
    /// <summary>
    /// Pose of the car along the turning clip: phase p starts at p / 4 of the clip, so 0 is its
    /// start and 4 its end.
    /// </summary>
    public enum SCCarMovementPhase
    {
        Phase1FullSideViewBottom = 0
    }
}
