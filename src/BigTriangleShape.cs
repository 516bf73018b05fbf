/*
 * Grid of two rows by three columns with four Full cells. The constructor fixes the orientations
 * for good: the top row points Down, Up, Down and the bottom row Up, Down, Up. SetShape changes
 * only the Types. For Up, DownLeft and DownRight it keeps the top middle cell and the whole bottom
 * row. For every other direction it keeps the whole top row and the bottom middle cell, so the
 * Full cells always point the way the flipped triangle needs.
 */
using System.Collections.Generic;
using UnityEngine;

public class BigTriangleShape : AbstractShape
{
    public BigTriangleShape()
    {
        Rows = 2;
        Cols = 3;
        Shape = new CellStruct[Rows, Cols];
        Shape[0, 0] = new CellStruct { Type = CellType.Inactive, Orientation = CellOrientation.Down };
        Shape[0, 1] = new CellStruct { Type = CellType.Full, Orientation = CellOrientation.Up };
        Shape[0, 2] = new CellStruct { Type = CellType.Inactive, Orientation = CellOrientation.Down };

        Shape[1, 0] = new CellStruct { Type = CellType.Full, Orientation = CellOrientation.Up };
        Shape[1, 1] = new CellStruct { Type = CellType.Full, Orientation = CellOrientation.Down };
        Shape[1, 2] = new CellStruct { Type = CellType.Full, Orientation = CellOrientation.Up };
    }

    public override bool IsFit(List<Cell> fragment, out FigureDirection direction)
    {
        direction = FigureDirection.Down;
        return false;
    }

    /// <summary>
    /// Only Type is written here, so the orientations from the constructor stay in force in both
    /// layouts.
    /// </summary>
    public override void SetShape(FigureDirection direction)
    {
        if ((direction == FigureDirection.Up) || (direction == FigureDirection.DownLeft) || (direction == FigureDirection.DownRight))
        {
            Shape[0, 0].Type = CellType.Free;
            Shape[0, 1].Type = CellType.Full;
            Shape[0, 2].Type = CellType.Free;

            Shape[1, 0].Type = CellType.Full;
            Shape[1, 1].Type = CellType.Full;
            Shape[1, 2].Type = CellType.Full;
        }
        else
        {
            Shape[0, 0].Type = CellType.Full;
            Shape[0, 1].Type = CellType.Full;
            Shape[0, 2].Type = CellType.Full;

            Shape[1, 0].Type = CellType.Free;
            Shape[1, 1].Type = CellType.Full;
            Shape[1, 2].Type = CellType.Free;
        }
    }
}
