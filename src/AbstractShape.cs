/*
 * Grid model of a piece's outline: Rows by Cols CellStructs, each holding a Type and a triangle
 * Orientation. Subclasses build the grid and rewrite it in SetShape whenever Direction changes. To
 * place the shape, the first Full cell in row-major order (UpperLeftCell) is anchored on a field
 * cell, and every other Full cell is offset from it by its grid distance. CanBeFigurePlaced checks
 * the mapped field cells and Place returns them. The overloads without a field use the current
 * level's field.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Abstract shape class to define all shapes of the game (for figures and their contours)
/// </summary>
public abstract class AbstractShape
{
    public int Rows;
    public int Cols;
    /// <summary>
    /// Indexed as [row, col]; subclasses must allocate it, and the indexer and the checks below
    /// read it directly.
    /// </summary>
    public CellStruct[,] Shape;

    /// <summary>
    /// Rotation of the shape
    /// </summary>
    protected FigureDirection _direction;

    public abstract void SetShape(FigureDirection direction);
    public abstract bool IsFit(List<Cell> fragment, out FigureDirection direction);

    public CellStruct this[int row, int col]
    {
        get
        {
            return Shape[row, col];
        }
        set
        {
            Shape[row, col] = value;
        }
    }

    public FigureDirection Direction
    {
        get
        {
            return _direction;
        }
        set
        {
            // SetShape runs with the new value before it is stored; before the grid exists, only
            // the value is kept.
            if (Shape != null)
            {
                SetShape(value);
            }
            _direction = value;
        }
    }

    /// <summary>
    /// Checks the shape is not out of borders and lies on empty places
    /// </summary>
    public virtual bool CanBeFigurePlaced(Field field, int cellRow, int cellCol)
    {
        int upperLeftRow, upperLeftCol;
        UpperLeftCell(out upperLeftRow, out upperLeftCol);
        // A grid with no Full cell skips all checks and returns true.
        for (int i = 0; i < Rows; ++i)
        {
            for (int j = 0; j < Cols; ++j)
            {
                if (Shape[i, j].Type == CellType.Full)
                {
                    var curRow = cellRow + i - upperLeftRow;
                    var curCol = cellCol + j - upperLeftCol;
                    if (curRow < 0 || curRow >= field.RowCount || curCol < 0 || curCol >= field.ColCount)
                    {
                        return false;
                    }

                    var fieldCell = field[curRow, curCol];
                    var shapeCell = Shape[i, j];
                    if (fieldCell.Locked || shapeCell.Orientation != fieldCell.Orientation
                        || fieldCell.Type == CellType.Inactive || (fieldCell.Type == CellType.Full && fieldCell.Content != null && fieldCell.Content is Figure))
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }

    public virtual bool CanBeFigurePlaced(int cellRow, int cellCol)
    {
        var field = Gameplay.Instance.CurLevel.Field;
        return CanBeFigurePlaced(field, cellRow, cellCol);
    }

    /// <summary>
    /// Places the specified cell row.
    /// </summary>
    /// <param name="cellRow">Cell row.</param>
    /// <param name="cellCol">Cell col.</param>
    /// <returns>List of cells that has been placed</returns>
    public List<Cell> Place(int cellRow, int cellCol)
    {
        var field = Gameplay.Instance.CurLevel.Field;
        return Place(field, cellRow, cellCol);
    }

    /// <summary>
    /// Collects the mapped field cells in row-major grid order without checking bounds or
    /// occupancy, so it should be called only where CanBeFigurePlaced returned true for the same
    /// anchor.
    /// </summary>
    public List<Cell> Place(Field field, int cellRow, int cellCol)
    {
        List<Cell> list = new List<Cell>();
        int upperLeftRow, upperLeftCol;
        UpperLeftCell(out upperLeftRow, out upperLeftCol);

        for (int i = 0; i < Rows; ++i)
        {
            for (int j = 0; j < Cols; ++j)
            {
                if (Shape[i, j].Type == CellType.Full)
                {
                    var curRow = cellRow + i - upperLeftRow;
                    var curCol = cellCol + j - upperLeftCol;

                    var cell = field[curRow, curCol];
                    list.Add(cell);
                }
            }
        }
        return list;
    }

    public bool IsColumnEmpty(int col)
    {
        for (int i = 0; i < Rows; i++)
        {
            if (Shape[i, col].Type == CellType.Full)
                return false;
        }
        return true;
    }

    public bool IsRowEmpty(int row)
    {
        for (int j = 0; j < Cols; j++)
        {
            if (Shape[row, j].Type == CellType.Full)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Returns the first Full cell met in a row-by-row scan, which need not be in the leftmost
    /// column: for an upright big triangle it is (0,1), although (1,0) lies further left. When no
    /// cell is Full, both outputs stay -1.
    /// </summary>
    public void UpperLeftCell(out int row, out int col)
    {
        row = -1;
        col = -1;
        for (int i = 0; i < Rows; ++i)
        {
            for (int j = 0; j < Cols; ++j)
            {
                if (Shape[i, j].Type == CellType.Full)
                {
                    row = i;
                    col = j;
                    return;
                }
            }
        }
    }
}
