/*
 * Describes the figures built on a two-by-three block of alternating up and down triangle cells
 * that form a hexagon ring. The constructor fills the block for the given type, and Anti types
 * share their base layout. SetShape rotates the filled pattern around the ring to a new direction.
 * IsFit tries every direction to match a list of board cells against the pattern and leaves the
 * shape rotated to the last direction it tried.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

class HexagonalShape : AbstractShape
{
    private AbstractFigure.FigureType _figureType;
    /// <summary>
    /// Number of Full cells in the layout; IsFit rejects fragments of any other size.
    /// </summary>
    private int _cellCount;

    public HexagonalShape(AbstractFigure.FigureType type)
    {
        _figureType = type;
        Rows = 2;
        Cols = 3;
        Shape = new CellStruct[Rows, Cols];
        switch (type)
        {
            case AbstractFigure.FigureType.Trapeze:
            case AbstractFigure.FigureType.AntiTrapeze:
                InitTrapezeShape();
                break;
            case AbstractFigure.FigureType.Herringbone:
            case AbstractFigure.FigureType.AntiHerringbone:
                InitHeringboneShape();
                break;
            case AbstractFigure.FigureType.Pacman:
            case AbstractFigure.FigureType.AntiPacman:
                InitPacmanShape();
                break;
            case AbstractFigure.FigureType.Hexagon:
            case AbstractFigure.FigureType.AntiHexagon:
                InitHexagonShape();
                break;
        }
    }

    /// <summary>
    /// Reads row 0 left to right and row 1 right to left to get the six cells in ring order, then
    /// shifts only their types by delta steps; orientations stay fixed, since each position keeps
    /// its own up or down triangle. Example: delta 1 starts at ring index 5, so Shape[0,0] takes
    /// the type that was at Shape[1,0].
    /// </summary>
    public override void SetShape(FigureDirection direction)
    {
        int delta = (int)direction - (int)Direction;
        // A Hexagon is all Full, so rotating it would change nothing.
        if (delta == 0 || _figureType == AbstractFigure.FigureType.Hexagon)
            return;
        else
        {
            // A negative difference is wrapped by adding the ring length of 6.
            if (delta < 0)
                delta += 6;
 
            List<CellType> shapeStates = new List<CellType>();
            for (int i = 0; i < Cols; i++)
                shapeStates.Add(Shape[0, i].Type);
            for (int i = Cols - 1; i >= 0; i--)
                shapeStates.Add(Shape[1, i].Type);
            int ringIndex = Cols*Rows - delta;
            for (int i = 0; i < Cols; i++)
            {
                Shape[0, i].Type = shapeStates[ringIndex];
                ringIndex++;
                if (ringIndex >= shapeStates.Count)
                    ringIndex = 0;
            }
            for (int i = Cols - 1; i >= 0; i--)
            {
                Shape[1, i].Type = shapeStates[ringIndex];
                ringIndex++;
                if (ringIndex >= shapeStates.Count)
                    ringIndex = 0;
            }
        }
        _direction = direction;
    }

    #region Inits
    protected void InitTrapezeShape()
    {//All are loaded from top left corner
        // T       T
        // TTTTTTTTTTTTT
        //   TTTTTTTTT
        Shape[0, 0] = new CellStruct { Type = CellType.Full, Orientation = CellOrientation.Up };
        Shape[0, 1] = new CellStruct { Type = CellType.Full, Orientation = CellOrientation.Down };
        Shape[0, 2] = new CellStruct { Type = CellType.Full, Orientation = CellOrientation.Up };
        Shape[1, 0] = new CellStruct { Type = CellType.Inactive, Orientation = CellOrientation.Down };
        Shape[1, 1] = new CellStruct { Type = CellType.Inactive, Orientation = CellOrientation.Up };
        Shape[1, 2] = new CellStruct { Type = CellType.Inactive, Orientation = CellOrientation.Down };
        _cellCount = 3;
    }

    protected void InitHeringboneShape()
    {//All are loaded from top left corner
        //   T         
        //      TTTTTTTTTTTTT
        //   TTTTTTTTTTT       
        Shape[0, 0] = new CellStruct { Type = CellType.Inactive, Orientation = CellOrientation.Up };
        Shape[0, 1] = new CellStruct { Type = CellType.Full, Orientation = CellOrientation.Down };
        Shape[0, 2] = new CellStruct { Type = CellType.Full, Orientation = CellOrientation.Up };
        Shape[1, 0] = new CellStruct { Type = CellType.Inactive, Orientation = CellOrientation.Down };
        Shape[1, 1] = new CellStruct { Type = CellType.Full, Orientation = CellOrientation.Up };
        Shape[1, 2] = new CellStruct { Type = CellType.Full, Orientation = CellOrientation.Down };
        _cellCount = 4;
    }

    protected void InitPacmanShape()
    {//All are loaded from top left corner
        //
        //   T      TTTTTTTTTTT
        //  TTTTTTTTTTTTTTTTTTT
        Shape[0, 0] = new CellStruct { Type = CellType.Inactive, Orientation = CellOrientation.Up };
        Shape[0, 1] = new CellStruct { Type = CellType.Full, Orientation = CellOrientation.Down };
        Shape[0, 2] = new CellStruct { Type = CellType.Full, Orientation = CellOrientation.Up };
        Shape[1, 0] = new CellStruct { Type = CellType.Full, Orientation = CellOrientation.Down };
        Shape[1, 1] = new CellStruct { Type = CellType.Full, Orientation = CellOrientation.Up };
        Shape[1, 2] = new CellStruct { Type = CellType.Full, Orientation = CellOrientation.Down };
        _cellCount = 5;
    }

    protected void InitHexagonShape()
    {//All are loaded from top left corner
        // T      TTTTTTTTTTT
        //  TTTTTTTTTTTTTTTTTTT
        //   TTTTTTTTTTT
        Shape[0, 0] = new CellStruct { Type = CellType.Full, Orientation = CellOrientation.Up };
        Shape[0, 1] = new CellStruct { Type = CellType.Full, Orientation = CellOrientation.Down };
        Shape[0, 2] = new CellStruct { Type = CellType.Full, Orientation = CellOrientation.Up };
        Shape[1, 0] = new CellStruct { Type = CellType.Full, Orientation = CellOrientation.Down };
        Shape[1, 1] = new CellStruct { Type = CellType.Full, Orientation = CellOrientation.Up };
        Shape[1, 2] = new CellStruct { Type = CellType.Full, Orientation = CellOrientation.Down };
        _cellCount = 6;
    }
    #endregion

    /// <summary>
    /// Tries directions from the last enum value down to the first, rotating the shape each time.
    /// The first Full cell in row-major order is anchored to fragment[0], and each later Full cell
    /// must match the next fragment cell in row offset, column offset and orientation, so the
    /// fragment must be in the same row-major order. On failure, direction holds the first enum
    /// value.
    /// </summary>
    public override bool IsFit(List<Cell> fragment, out FigureDirection direction)
    {
        direction = FigureDirection.Down;
        if (fragment.Count != _cellCount)
            return false;
        Array dirtectionArray = Enum.GetValues(typeof(FigureDirection));
        int k = dirtectionArray.Length - 1;
        int fragmentRow = fragment[0].Row;
        int fragmentCol = fragment[0].Col;
        int j = 0;
        bool res = true;
        int firstFullRow = -1;
        int firstFullCol = -1;
        while (k >= 0)
        {

            direction = (FigureDirection)dirtectionArray.GetValue(k);
            SetShape(direction);
            res = true;
            j = 0;
            firstFullRow = -1;
            firstFullCol = -1;
            for (int row = 0; row < Rows; row++)
            {
                for (int col = 0; col < Cols; col++)
                {
                    if (Shape[row, col].Type == CellType.Full)
                    {
                        if (firstFullRow == -1 || firstFullCol == -1)
                        {
                            firstFullRow = row;
                            firstFullCol = col;
                        }
                        // Offsets count from the first Full cell, so a layout whose top-left cell
                        // is Inactive still lines up with fragment[0].
                        if (fragment[j].Row != fragmentRow + row - firstFullRow
                            || fragment[j].Col != fragmentCol + col - firstFullCol
                            || Shape[row, col].Orientation != fragment[j].Orientation)
                        {
                            res = false;
                            break;
                        }
                        j++;
                    }
                }
                if (!res)
                    break;
            }
            if (res)
                return true;
            k--;
        }

        return false;
    }
}
