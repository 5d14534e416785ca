/// <summary>
/// Tile kinds for a pipe grid: blank, start and finish pipes facing one of four sides, and movable
/// or fixed straight, corner or empty pipes.
/// </summary>
public enum SCCubeType
{
	/// <summary>
	/// Blank is 0, so a new or defaulted cell is blank.
	/// </summary>
	Blank,
	StartPipeTop,
	StartPipeRight,
	StartPipeBottom,
	StartPipeLeft,
	FinishPipeTop,
	FinishPipeRight,
	FinishPipeBottom,
	FinishPipeLeft,
	MovablePipeV,
	MovablePipeH,
	MovablePipeRightTop,
	MovablePipeRightBottom,
	MovablePipeLeftBottom,
	MovablePipeLeftTop,
	FixedEmptyPipe,
	FixedPipeV,
	FixedPipeH,
	FixedPipeRightTop,
	FixedPipeRightBottom,
	FixedPipeLeftBottom,
	FixedPipeLeftTop,
	MovableEmptyPipe
}
