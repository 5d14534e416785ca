namespace SlideCarGame
{
    /// <summary>
    /// Kind of road piece the car drives over, which sets its length.
    /// </summary>
    public enum SCRoadType
    {
        Start,
        End,
        Straightaway,
        Curve
    }
}
