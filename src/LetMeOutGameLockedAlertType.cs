/// <summary>
/// Says whether a locked alert concerns a game, a chapter or a stage.
/// </summary>
public enum LetMeOutGameLockedAlertType
{
	GameLocked,
	ChapterLocked,
	StageLocked
}
