namespace ConnectGame
{
    /// <summary>
    /// Role of a cell: empty, an endpoint the road starts from, the endpoint it must reach, or a
    /// cell a road passes through.
    /// </summary>
    public enum BlockType
    {
        none,
        head,
        tail,
        road
    }
}
