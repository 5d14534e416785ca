/// <summary>
/// Picks one game by chapter, stage and game index; all default to zero.
/// </summary>
public struct GameSelectionInfo
{
	public int Chapter;

	public int Stage;

	public int Game;
}
