/*
 * Concrete base for pieces with a shape grid, a color and optional color-blind icons. While
 * dragging, HighlightShape maps _shape onto the field and tints the cells under it. Place fills
 * those cells with the figure, parents it to the first sorted cell and positions it, then Split
 * takes out CellsToSplit. Splitting groups the cells that remain into connected pieces with
 * GenerateFragments. CreateFragment turns each piece into a new non-draggable figure chosen by its
 * cell count, and then Crumble runs. Turn plays a 60-degree rotation and applies the new Direction
 * when it ends. Save writes the figure as XML.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public abstract class Figure : AbstractFigure
{
    /// <summary>
    /// Stay -1 until SetPosition copies the row and column of the cell the figure is positioned on.
    /// </summary>
    public int Row = -1;
    public int Col = -1;

    [SerializeField]
    public FigureColor FigureColor;
    public bool IsSplited;

    protected string _spriteName;

    /// <summary>
    /// Cells cut out of the figure when it is placed; Load creates the list empty.
    /// </summary>
    public List<Cell> CellsToSplit;
    /// <summary>
    /// Stays null until AddBlindSymbols runs; SwitchBlindIcons uses the null to decide whether the
    /// icons must be created.
    /// </summary>
    protected List<KSprite> _blindIconsList;

    protected override string GetSpriteName(FigureDirection direction)
    {
        return _spriteName;
    }

    public override bool CanBePlaced(int fieldRow, int fieldCol)
    {
        return _shape.CanBeFigurePlaced(fieldRow, fieldCol);
    }

    /// <summary>
    /// Runs the same tests as CanBeFigurePlaced, so it returns the same answer, but it does not
    /// stop at the first failure, so every reachable cell gets tinted. Cells outside the field are
    /// skipped. Locked or Figure-occupied cells with the right orientation are collected and shown
    /// as denied. Inactive or wrongly oriented cells fail the test but are not collected.
    /// </summary>
    public override bool HighlightShape(int cellRow, int cellCol)
    {
        IsPlacebleAtCurCells = true;
        // First un-tints and empties the cells from the previous call.
        ClearHighlightedCells();

        int upperLeftRow, upperLeftCol;
        var field = Gameplay.Instance.CurLevel.Field;

        _shape.UpperLeftCell(out upperLeftRow, out upperLeftCol);
        for (int row = 0; row < _shape.Rows; row++)
        {
            for (int col = 0; col < _shape.Cols; col++)
            {
                if (_shape[row, col].Type == CellType.Full)
                {
                    var curRow = cellRow + row - upperLeftRow;
                    var curCol = cellCol + col - upperLeftCol;
                    if (curRow < 0 || curRow >= field.RowCount || curCol < 0 || curCol >= field.ColCount)
                    {
                        IsPlacebleAtCurCells = false;
                        continue;
                    }

                    var fieldCell = field[curRow, curCol];
                    var shapeCell = _shape[row, col];
                    if (fieldCell.Locked || shapeCell.Orientation != fieldCell.Orientation
                        || fieldCell.Type == CellType.Inactive || (fieldCell.Type == CellType.Full && fieldCell.Content != null && fieldCell.Content is Figure))
                    {
                        IsPlacebleAtCurCells = false;
                    }

                    if (fieldCell.Type != CellType.Inactive && shapeCell.Orientation == fieldCell.Orientation)
                    {
                        Cells.Add(fieldCell);
                    }
                }
            }
        }
        HighlightCells();
        return IsPlacebleAtCurCells;
    }

    protected override void SetPosition(Cell fieldCell)
    {
        base.SetPosition(fieldCell);

        Row = fieldCell.Row;
        Col = fieldCell.Col;
    }

    /// <summary>
    /// Uses the cells collected by the last HighlightShape. They are sorted so that Cells[0]
    /// becomes both the parent and the position anchor. Placed is raised before the cells are
    /// filled.
    /// </summary>
    public override void Place()
    {
        base.Place();

        Cells.Sort(Cell.CompareByRowCol);

        onPlace();

        foreach (var item in Cells)
            item.Fill(this);

        var mainCell = Cells[0];

        transform.parent = mainCell.transform;
        SetPosition(mainCell);

        Split();
    }

    /// <summary>
    /// Recomputes the cells from the shape for the given anchor instead of using the highlight. The
    /// figure is positioned on field cell (fieldRow, fieldCol) but is parented to the first sorted
    /// cell.
    /// </summary>
    public override void Place(int fieldRow, int fieldCol)
    {
        ClearHighlightedCells();
        Cells = new List<Cell>();
        var level = Gameplay.Instance.CurLevel;
        _pan.StateChanged -= OnPanStateChanged;
        _tap.Tapped -= OnTap;
        UnityEngine.Object.Destroy(_tap);

        Cells = _shape.Place(fieldRow, fieldCol);
        Cells.Sort(Cell.CompareByRowCol);

        onPlace();

        foreach (var item in Cells)
            item.Fill(this);

        var mainCell = level.Field[fieldRow, fieldCol];
        transform.parent = Cells[0].transform;
        SetPosition(mainCell);

        Split();
    }

    public override void ReturnToStack()
    {
        // Shrinks the sprite to the stack scale Cell.Width / 130; for example, a cell width of 104
        // gives 0.8.
        var stackScale = Cell.Width / 130f;
        _objectSprite.Scale = new Vector3(stackScale, stackScale, 1);
        base.ReturnToStack();
    }

    /// <summary>
    /// Ignored while a turn is still animating. A clockwise turn rotates the sprite by -60 degrees.
    /// </summary>
    public override void Turn(bool clockwise = true)
    {
        if (_isTurning == true) return;
        SoundManager.Instance.PlaySfx(Audio.CrystallTurnSfx);
        _isTurning = true;
        float toAngle = clockwise == true ? -60 : 60;
        float interval = 0.15f;
        var dirs = Enum.GetValues(typeof(FigureDirection));
        // Works out the next direction now, but applies it only when the rotation animation ends.
        // A counter-clockwise turn steps back one direction.
        var nextDirection = ((int)Direction + (clockwise ? 1 : dirs.Length - 1)) % dirs.Length;
        // The whole figure bounces while only the sprite rotates.
        RunAction(Help.BounceAction(1.2f, 1f, 1f));

        _objectSprite.RunAction(
            new Alpha.ActionSequence(
                (new Alpha.ActionRotateBy(new Vector3(0, 0, toAngle), interval)),
                (new Alpha.ActionCallFunc(delegate(Alpha.IActionTarget _x)
                    {
                        Direction = (FigureDirection)nextDirection;
                        _isTurning = false;
                    }))
                )
            );
    }

    /// <summary>
    /// Does nothing when no cells are marked. Otherwise the marked cells are taken out of the
    /// figure and emptied, the rest are regrouped into new figures, and Crumble runs.
    /// </summary>
    private void Split()
    {
        if (CellsToSplit.Count == 0) return;

        foreach (var item in CellsToSplit)
            Cells.Remove(item);

        foreach (var item in CellsToSplit)
        {
            if (item.Content is Figure)
                item.ClearContent();
        }

        GenerateFragments(Cells);

        Crumble();
    }

    /// <summary>
    /// The given cells form the outer side and the figure's other cells the inner side; each side
    /// is either rebuilt into fragment figures or emptied of Figure content, as the flags say.
    /// </summary>
    public void Split(List<Cell> fragment, bool createOuterFragment = true, bool createInnerFragment = true)
    {
        foreach (var item in fragment)
            Cells.Remove(item);

        if (createOuterFragment == true)
        {
            GenerateFragments(fragment);
        }
        else
        {
            foreach (var item in fragment)
            {
                if (item.Content is Figure)
                    item.ClearContent();
            }
        }

        if (createInnerFragment == true)
        {
            GenerateFragments(Cells);
        }
        else
        {
            foreach (var item in Cells)
            {
                if (item.Content is Figure)
                    item.ClearContent();
            }
        }

        Crumble();
    }

    /// <summary>
    /// Groups cells into connected pieces using a depth-first search. Links go sideways, downward
    /// from a cell that points up and upward from a cell that points down. The input list is
    /// emptied.
    /// </summary>
    protected void GenerateFragments(List<Cell> fragment)
    {
        if (fragment.Count == 0) return;

        var fragments = new List<List<Cell>>();
        var stack = new Stack<Cell>();
        int fragmentIndex = -1;
        while (fragment.Count > 0)
        {
            // An empty stack means the current piece is finished, so the first cell still left
            // starts a new piece.
            if (stack.Count == 0)
            {
                stack.Push(fragment[0]);
                fragments.Add(new List<Cell>());
                fragmentIndex++;
            }
            var curCell = stack.Pop();
            // A cell can be pushed more than once through different neighbours, so the copies
            // after the first are skipped.
            if (fragments[fragmentIndex].Contains(curCell))
                continue;

            fragments[fragmentIndex].Add(curCell);
            fragment.Remove(curCell);

            int rowIndex = curCell.Row;
            int colIndex = curCell.Col;

            // Example: an Up cell at (2,3) links to (2,2), (2,4) and (3,3); a Down cell at (2,3)
            // links to (1,3) instead of (3,3). Only cells not yet taken out of the list are found.
            var neighboards = fragment.FindAll(_x => (_x.Row == rowIndex + 1 && _x.Col == colIndex && curCell.Orientation == CellOrientation.Up) || (_x.Row == rowIndex && _x.Col == colIndex + 1)
                || (_x.Row == rowIndex - 1 && _x.Col == colIndex && curCell.Orientation == CellOrientation.Down) || (_x.Row == rowIndex && _x.Col == colIndex - 1));
            for (int i = 0; i < neighboards.Count; i++)
                stack.Push(neighboards[i]);
        }

        foreach (var cells in fragments)
        {
            cells.Sort(Cell.CompareByRowCol);
            CreateFragment(cells);
        }
    }

    /// <summary>
    /// The cell count picks one candidate shape (1 to 5 cells), and its IsFit decides both whether
    /// the cells fit and which direction to use. Any other count, or a failed fit, logs a message
    /// and creates no figure.
    /// </summary>
    protected void CreateFragment(List<Cell> fragment)
    {
        var count = fragment.Count;
        var direction = FigureDirection.Down;
        Figure fig = null;
        switch (count)
        {
            case 1:
                AbstractShape shape = new SingleTriangleShape();
                if (shape.IsFit(fragment, out direction))
                {
                    fig = new GameObject("SingleTriangle").AddComponent<SingleTriangle>();
                }
                break;

            case 2:
                shape = new RombusShape();
                if (shape.IsFit(fragment, out direction))
                {
                    fig = new GameObject("Rhombus").AddComponent<Rhombus>();
                }
                break;

            case 3:
                shape = new HexagonalShape(FigureType.Trapeze);
                if (shape.IsFit(fragment, out direction))
                {
                    fig = new GameObject("Trapeze").AddComponent<Trapeze>();
                }
                break;

            case 4:
                shape = new HexagonalShape(FigureType.Herringbone);
                if (shape.IsFit(fragment, out direction))
                {
                    fig = new GameObject("Herringbone").AddComponent<Herringbone>();
                }
                break;

            case 5:
                shape = new HexagonalShape(FigureType.Pacman);
                if (shape.IsFit(fragment, out direction))
                {
                    fig = new GameObject("Pacman").AddComponent<Pacman>();
                }
                break;

            default:
                Debug.Log("Fragments count " + count);
                break;
        }
        if (!fig)
        {
            Debug.Log("Dosn't find fitted fragment!! AHTUNG");
            return;
        }
        // Direction is set before Load, so the rotation Load applies uses it; IsDragguble is
        // cleared, so Load adds no collider or gestures.
        fig.Direction = direction;
        fig.FigureColor = FigureColor;
        fig.IsDragguble = false;
        fig.Load();
        fig.Cells = fragment;
        fig.IsSplited = false;

        // Like a placed figure, the fragment is parented to its first sorted cell and positioned
        // there, and its cells are filled with it.
        fig.transform.parent = fragment[0].transform;
        fig.SetPosition(fragment[0]);
        foreach (var item in fragment)
            item.Fill(fig);
    }

    public override void Load()
    {
        base.Load();
        CellsToSplit = new List<Cell>();

        if (GameData.Instance.ColorBlindEnabled)
            AddBlindSymbols();

        // Each direction step is a further -60 degrees; for example, index 2 gives -120.
        int initialAngle = -60 * (int)Direction;

        _objectSprite.transform.localRotation = Quaternion.Euler(0, 0, initialAngle);

        _objectSprite.Color = Help.GetColor(FigureColor);
    }

    /// <summary>
    /// Lays the icons out in the Up direction (the one the sprite shows unturned, see Load), walking
    /// the shape grid in half-cell steps, then restores the direction and rotation, since the icons
    /// are children of the sprite and turn with it.
    /// </summary>
    public virtual void AddBlindSymbols()
    {
        _blindIconsList = new List<KSprite>();

        var prevDirection = Direction;
        var prevRotation = _objectSprite.Rotation;
        Direction = FigureDirection.Up;

        int upperLeftRow, upperLeftColumn;
        _shape.UpperLeftCell(out upperLeftRow, out upperLeftColumn);

        // The offset of the upper-left cell centre from the sprite, moved to z -0.1 so the icons
        // draw in front of it.
        var startPosition = (GetUpperLeftCenter() - _objectSprite.transform.position) + new Vector3(0, 0, -0.1f);
        var spritePosition = startPosition;

        for (int y = 0; y < _shape.Rows; ++y)
        {
            // The first row starts at the anchor column because startPosition already points at
            // that cell; the other rows start at column 0.
            for (int x = y == upperLeftRow ? upperLeftColumn : 0; x < _shape.Cols; ++x)
            {
                if (_shape.Shape[y, x].Type == CellType.Full)
                {
                    var icon = new GameObject("icon").AddComponent<KSprite>();
                    icon.Load("Atlases/UI Data/UI", Help.GetBlindSpriteName(FigureColor));
                    icon.transform.parent = _objectSprite.transform;
                    icon.Position = spritePosition;
                    // Down cells get their icon 12 units lower, and Up cells get it 12 units
                    // higher and turned 60 degrees.
                    if (_shape.Shape[y, x].Orientation == CellOrientation.Down)
                    {
                        icon.Position = icon.Position + new Vector3(0, -12f, 0);
                    }
                    else
                    {
                        icon.Position = icon.Position + new Vector3(0, 12f, 0);
                        icon.Rotation = new Vector3(0, 0, 60);
                    }
                    icon.Scale = new Vector3(1, 1, 1);

                    _blindIconsList.Add(icon);
                }

                // Each column moves half a cell to the right, because neighbouring triangles
                // overlap by half their width.
                spritePosition = spritePosition + new Vector3(Cell.Width / 2f, 0, 0);
            }

            spritePosition = new Vector3(startPosition.x, spritePosition.y - Cell.Height, -0.1f);
            // The next row goes back to the start x minus upperLeftColumn half-cells, so column 0
            // lines up; for example, an anchor in column 1 moves the next row W/2 to the left.
            spritePosition = spritePosition + new Vector3(-Cell.Width / 2f * upperLeftColumn, 0, 0);
        }

        // Setting Direction to Up reshaped the shape, so it is reset to the saved direction
        // here.
        _shape.SetShape(prevDirection);
        Direction = prevDirection;
        _objectSprite.Rotation = prevRotation;
    }

    /// <summary>
    /// Existing icons are only shown as white or hidden as transparent. They are created only when
    /// they are missing and the mode is being turned on.
    /// </summary>
    public void SwitchBlindIcons(bool colorBlindEnabled)
    {
        if (_blindIconsList != null)
        {
            foreach (var icon in _blindIconsList)
            {
                if (colorBlindEnabled)
                {
                    icon.Color = Color.white;
                }
                else
                {
                    icon.Color = Palette.Transparent;
                }
            }
        }
        else
        {
            if (colorBlindEnabled)
            {
                AddBlindSymbols();
            }
        }
    }

    /// <summary>
    /// Fills the field cells and positions the figure without raising Placed, touching the gestures
    /// or splitting.
    /// </summary>
    public void Place(Field field, int row, int col)
    {
        Cells = new List<Cell>();
        Cells = _shape.Place(field, row, col);
        Cells.Sort(Cell.CompareByRowCol);

        foreach (var item in Cells)
            item.Fill(this);

        var mainCell = field[row, col];
        transform.parent = Cells[0].transform;
        SetPosition(mainCell);
    }

    public override void Save(XmlWriter writer)
    {
        // Writes a single Figure element, with the type, color and direction as integer enum
        // values.
        writer.WriteStartElement("Figure");
        writer.WriteAttributeString("type", ((int)Type).ToString());
        writer.WriteAttributeString("row", Row.ToString());
        writer.WriteAttributeString("col", Col.ToString());
        writer.WriteAttributeString("color", ((int)FigureColor).ToString());
        writer.WriteAttributeString("direction", ((int)Direction).ToString());
        writer.WriteEndElement();
    }

    public override Color Color
    {
        get { return base.Color; }
        set
        {
            base.Color = value;
            // White is the reset color used by TurnOutTheLight, so the sprite gets the figure's
            // own color back; any other value stays on the sprite from base.Color.
            if (_objectSprite && value == Color.white)
                _objectSprite.Color = Help.GetColor(FigureColor);
            if (_blindIconsList != null)
            {
                // Icons switched off stay transparent, so a highlight does not bring them back.
                foreach (var icon in _blindIconsList)
                {
                    icon.Color = GameData.Instance.ColorBlindEnabled ? value : Palette.Transparent;
                }
            }
        }
    }
}
