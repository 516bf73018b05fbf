/*
 * Describes the one-triangle figure, whose direction only flips its single cell between up and
 * down.
 */
using System.Collections.Generic;

public class SingleTriangleShape : AbstractShape
{
    public SingleTriangleShape()
    {
        Rows = 1;
        Cols = 1;
        Shape = new CellStruct[Rows, Cols];
        Shape[0, 0] = new CellStruct { Type = CellType.Full, Orientation = CellOrientation.Up };
    }

    /// <summary>
    /// Down, UpLeft and UpRight give an Up cell; every other direction gives a Down cell.
    /// </summary>
    public override void SetShape(FigureDirection direction)
    {
        if (direction == FigureDirection.Down || direction == FigureDirection.UpLeft || direction == FigureDirection.UpRight)
            Shape[0, 0].Orientation = CellOrientation.Up;
        else
            Shape[0, 0].Orientation = CellOrientation.Down;
    }

    /// <summary>
    /// Any single cell fits: an Up cell reports Down, and a Down cell reports Up, which SetShape
    /// maps back to a Down cell.
    /// </summary>
    public override bool IsFit(List<Cell> fragment, out FigureDirection direction)
    {
        direction = FigureDirection.Up;
        if (fragment.Count != 1)
            return false;
        if (fragment[0].Orientation == CellOrientation.Up)
            direction = FigureDirection.Down;
        return true;
    }
}
