/// <summary>
/// Which part of the guide mask reacts to clicks: none, Traget, or all.
/// </summary>
public enum DALTALINGuideMaskClickArea
{
	None,
	Traget,
	All
}
