/*
 * Describes the two-cell rhombus of one up and one down triangle in three layouts built once in
 * the constructor: a vertical pair for Up and Down, and two horizontal orders for the other
 * directions. SetShape swaps in the layout for a direction, and IsFit works out a direction from
 * the fragment's cells.
 */
using System.Collections.Generic;
using UnityEngine;

public class RombusShape : AbstractShape
{
    protected CellStruct[,] ShapeFront, ShapeLeft, ShapeRight;

    public RombusShape()
    {
        ShapeFront = GetShape(FigureDirection.Up);
        ShapeLeft = GetShape(FigureDirection.UpLeft);
        ShapeRight = GetShape(FigureDirection.DownLeft);
    }

    protected static CellStruct[,] GetShape(FigureDirection direction)
    {
        CellStruct[,] shape = null;
        if (direction == FigureDirection.Up || direction == FigureDirection.Down)
        {
            shape = new CellStruct[2, 1];
            shape[0, 0] = new CellStruct { Type = CellType.Full, Orientation = CellOrientation.Up };
            shape[1, 0] = new CellStruct { Type = CellType.Full, Orientation = CellOrientation.Down };
        }
        else if (direction == FigureDirection.DownLeft || direction == FigureDirection.UpRight)
        {
            shape = new CellStruct[1, 2];
            shape[0, 0] = new CellStruct { Type = CellType.Full, Orientation = CellOrientation.Up };
            shape[0, 1] = new CellStruct { Type = CellType.Full, Orientation = CellOrientation.Down };
        }
        else
        {
            shape = new CellStruct[1, 2];
            shape[0, 0] = new CellStruct { Type = CellType.Full, Orientation = CellOrientation.Down };
            shape[0, 1] = new CellStruct { Type = CellType.Full, Orientation = CellOrientation.Up };
        }
        return shape;
    }

    /// <summary>
    /// Shares the prebuilt arrays instead of copying them, then takes Rows and Cols from the chosen
    /// array's size.
    /// </summary>
    public override void SetShape(FigureDirection direction)
    {
        if (direction == FigureDirection.Up || direction == FigureDirection.Down)
            Shape = ShapeFront;
        else if (direction == FigureDirection.DownLeft || direction == FigureDirection.UpRight)
            Shape = ShapeRight;
        else
            Shape = ShapeLeft;
        Rows = Shape.GetLength(0);
        Cols = Shape.GetLength(1);
    }

    /// <summary>
    /// Reads only the count, the first cell's orientation and the column order. A Down first cell
    /// gives UpLeft, the Down-Up row; an Up first cell to the left of the second gives DownLeft,
    /// the Up-Down row; anything else gives Down, the vertical pair.
    /// </summary>
    public override bool IsFit(List<Cell> fragment, out FigureDirection direction)
    {
        direction = FigureDirection.Up;
        if (fragment.Count != 2)
            return false;
        if (fragment[0].Orientation == CellOrientation.Down)
            direction = FigureDirection.UpLeft;
        else if (fragment[0].Col < fragment[1].Col)
            direction = FigureDirection.DownLeft;
        else
            direction = FigureDirection.Down;
        return true;
    }
}
