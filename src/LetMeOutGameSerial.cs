/// <summary>
/// Lists six game series; LetMeOut is the first, with value 0.
/// </summary>
public enum LetMeOutGameSerial
{
	LetMeOut,
	Plumber,
	Fill,
	NumPuzzle,
	SlideCarGame,
	LineLink
}
