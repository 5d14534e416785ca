/*
 * Describes one grid cell of the puzzle: its raw value and enum type, whether it can be dragged,
 * its column and row, and the Transform that shows it. The image queries read only CubeType, so
 * ConvertValueToType must run first, or CubeType and Movable must be set directly. The layout code
 * asks each cell for a tile sprite name, a pipe sprite name and a pipe rotation, and builds the
 * cell's UI from those three answers. The drag code changes xIndex and yIndex as the cell moves.
 */
using UnityEngine;

public class SCCubeModel
{
    /// <summary>
    /// Identifier matched against SCMoveActionModel.CubeID when a recorded move is replayed.
    /// </summary>
    public int CubeID;
    public int CubeValue;
    public SCCubeType CubeType;
    public bool Movable;
    /// <summary>
    /// Column and row, counted from the top-left cell. The layout and drag code put the cell's
    /// centre at origin.x + (xIndex + 0.5) * width and origin.y - (yIndex + 0.5) * width.
    /// </summary>
    public int xIndex;
    public int yIndex;
    public Transform cubeTransform;

    public SCCubeModel()
    {
    }

    /// <summary>
    /// Casts the number straight to the enum with no range check, so a value that names no member
    /// falls through every image query below. It also refreshes Movable, which keeps the two fields
    /// consistent.
    /// </summary>
    public SCCubeType ConvertValueToType(int cubeValue)
    {
        CubeType = (SCCubeType)cubeValue;
        Movable = IsCubeMovable();
        return (SCCubeType)cubeValue;
    }

    /// <summary>
    /// True only for the seven Movable* members, including the empty movable tile. Start, finish,
    /// fixed and blank cells cannot be dragged.
    /// </summary>
    private bool IsCubeMovable()
    {
        if (CubeType == SCCubeType.MovablePipeV || CubeType == SCCubeType.MovablePipeH || CubeType == SCCubeType.MovablePipeRightTop || CubeType == SCCubeType.MovablePipeRightBottom || CubeType == SCCubeType.MovablePipeLeftBottom || CubeType == SCCubeType.MovablePipeLeftTop || CubeType == SCCubeType.MovableEmptyPipe) return true;
        return false;
    }

    /// <summary>
    /// Picks the tile background by category and appends the theme number, so a MovablePipeH cell
    /// with theme 3 gives gaming_road_movable_3. Start, finish and fixed cells share the fixed
    /// tile, and any other type, such as Blank, gets an empty string.
    /// </summary>
    public string GetCubeImageName(int themeSerial)
    {
        string cubeImageName = string.Empty;
        if (CubeType == SCCubeType.StartPipeTop || CubeType == SCCubeType.StartPipeRight || CubeType == SCCubeType.StartPipeBottom || CubeType == SCCubeType.StartPipeLeft)
        {
            cubeImageName = "gaming_road_fixed_" + themeSerial;
        }
        else if (CubeType == SCCubeType.FinishPipeTop || CubeType == SCCubeType.FinishPipeRight || CubeType == SCCubeType.FinishPipeBottom || CubeType == SCCubeType.FinishPipeLeft)
        {
            cubeImageName = "gaming_road_fixed_" + themeSerial;
        }
        else if (CubeType == SCCubeType.MovablePipeV || CubeType == SCCubeType.MovablePipeH || CubeType == SCCubeType.MovablePipeRightTop || CubeType == SCCubeType.MovablePipeRightBottom || CubeType == SCCubeType.MovablePipeLeftBottom || CubeType == SCCubeType.MovablePipeLeftTop || CubeType == SCCubeType.MovableEmptyPipe)
        {
            cubeImageName = "gaming_road_movable_" + themeSerial;
        }
        else if (CubeType == SCCubeType.FixedEmptyPipe || CubeType == SCCubeType.FixedPipeV || CubeType == SCCubeType.FixedPipeH || CubeType == SCCubeType.FixedPipeRightTop || CubeType == SCCubeType.FixedPipeRightBottom || CubeType == SCCubeType.FixedPipeLeftBottom || CubeType == SCCubeType.FixedPipeLeftTop)
        {
            cubeImageName = "gaming_road_fixed_" + themeSerial;
        }
        return cubeImageName;
    }

    /// <summary>
    /// Chooses end caps for start and finish cells and straight or arc pieces for the rest. Empty
    /// pipes and unlisted types get an empty name, which layoutCubes uses to hide the pipe images.
    /// The _hint suffix is appended whether or not a base name was chosen.
    /// </summary>
    public string GetPipeImageName(bool isHintImage = false)
    {
        string pipeImageName = string.Empty;
        if (CubeType == SCCubeType.StartPipeTop || CubeType == SCCubeType.StartPipeRight || CubeType == SCCubeType.StartPipeBottom || CubeType == SCCubeType.StartPipeLeft)
        {
            pipeImageName = "gaming_road_end";
        }
        else if (CubeType == SCCubeType.FinishPipeTop || CubeType == SCCubeType.FinishPipeRight || CubeType == SCCubeType.FinishPipeBottom || CubeType == SCCubeType.FinishPipeLeft)
        {
            pipeImageName = "gaming_road_end";
        }
        else if (CubeType == SCCubeType.MovablePipeV || CubeType == SCCubeType.MovablePipeH || CubeType == SCCubeType.FixedPipeV || CubeType == SCCubeType.FixedPipeH)
        {
            pipeImageName = "gaming_road_straight";
        }
        else if (CubeType == SCCubeType.MovablePipeRightTop || CubeType == SCCubeType.MovablePipeRightBottom || CubeType == SCCubeType.MovablePipeLeftBottom || CubeType == SCCubeType.MovablePipeLeftTop || CubeType == SCCubeType.FixedPipeRightTop || CubeType == SCCubeType.FixedPipeRightBottom || CubeType == SCCubeType.FixedPipeLeftBottom || CubeType == SCCubeType.FixedPipeLeftTop)
        {
            pipeImageName = "gaming_road_arc";
        }
        if (isHintImage)
        {
            pipeImageName += "_hint";
        }
        return pipeImageName;
    }

    /// <summary>
    /// Returns a z rotation in degrees; Unity UI turns positive z counterclockwise. End caps point
    /// right at 0, up at 90, left at 180 and down at 270. Arcs step the same way: RightTop 0,
    /// LeftTop 90, LeftBottom 180, RightBottom 270. All other types return 0.
    /// </summary>
    public float GetPipeImageRotation()
    {
        float rotation = 0f;
        if (CubeType == SCCubeType.StartPipeTop || CubeType == SCCubeType.FinishPipeTop)
        {
            rotation = 90f;
        }
        else if (CubeType == SCCubeType.StartPipeRight || CubeType == SCCubeType.FinishPipeRight)
        {
            rotation = 0f;
        }
        else if (CubeType == SCCubeType.StartPipeBottom || CubeType == SCCubeType.FinishPipeBottom)
        {
            rotation = 270f;
        }
        else if (CubeType == SCCubeType.StartPipeLeft || CubeType == SCCubeType.FinishPipeLeft)
        {
            rotation = 180f;
        }
        else if (CubeType == SCCubeType.MovablePipeV || CubeType == SCCubeType.FixedPipeV)
        {
            rotation = 90f;
        }
        else if (CubeType == SCCubeType.MovablePipeH || CubeType == SCCubeType.FixedPipeH)
        {
            rotation = 0f;
        }
        else if (CubeType == SCCubeType.MovablePipeRightTop || CubeType == SCCubeType.FixedPipeRightTop)
        {
            rotation = 0f;
        }
        else if (CubeType == SCCubeType.MovablePipeRightBottom || CubeType == SCCubeType.FixedPipeRightBottom)
        {
            rotation = 270f;
        }
        else if (CubeType == SCCubeType.MovablePipeLeftBottom || CubeType == SCCubeType.FixedPipeLeftBottom)
        {
            rotation = 180f;
        }
        else if (CubeType == SCCubeType.MovablePipeLeftTop || CubeType == SCCubeType.FixedPipeLeftTop)
        {
            rotation = 90f;
        }
        return rotation;
    }
}
