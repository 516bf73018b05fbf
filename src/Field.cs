/*
 * Builds a RowCount by ColCount grid of triangular Cell objects in Awake, then reads and writes
 * through XML which cells are active and which figures sit on them. Cells alternate Down and Up by
 * the parity of row+col and are spaced half a cell width apart, so neighbouring triangles
 * interlock. During a drag, OnFigurePanChanged and OnFigureDropped map world positions to cells
 * through GetIndex. After a step, CalculateCoherenceZones regroups touching figures of the same
 * colour into CoherenceLists. The remaining methods apply locking, theme, the appearance animation
 * and border strokes across the cells.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Xml;
using System.Text;

using Alpha;
using Color = UnityEngine.Color;

/// <summary>
/// Класс игрового поля
/// </summary>
public class Field : UnityObject
{
	/// <summary>
    /// Число строк матричного представления поля
	/// </summary>
	public int RowCount = 10;
	
	/// <summary>
    /// Число столбцов матричного представления поля
	/// </summary>
	public int ColCount = 13;
	
	/// <summary>
	/// Матрица ячеек.
	/// </summary>
	protected Cell[,] _field;

	/// <summary>
	/// Each inner list holds the cells of one connected group of figures that share a FigureColor;
	/// CalculateCoherenceZones clears and rebuilds these lists.
	/// </summary>
	public List<List<Cell>> CoherenceLists;
	
	/// <summary>
	/// Первое переопределение индексатора класса. Для доступа к ячейкам поля
	/// </summary>
	/// <param name='row'>
	/// Строка матричного поля
	/// </param>
	/// <param name='col'>
	/// Столбец.
	/// </param>
	public Cell this[int row, int col]
	{
		// There is no bounds check, so indexes outside the grid throw IndexOutOfRangeException.
		get{ return _field[row, col]; }
		set{ _field[row, col] = value; }
	}
	
	/// <summary>
	/// These hold the local centre of cell (0,0), set in Awake and reused by GetIndex.
	/// </summary>
	private float x0, y0;
	
	private Level _parentLevel;
	
	protected void Awake()
	{
		CoherenceLists = new List<List<Cell>>();
		// The array is sized from the counts at Awake time (defaults 10 and 13). Load later
		// overwrites the counts without resizing, so loaded counts must not exceed these.
		_field = new Cell[RowCount, ColCount];
		// With the defaults, Size is 602 by 740, so x0 = -301 + 43 = -258 and y0 = 370 - 37 = 333.
		x0 = -Size.x / 2 + Cell.Width / 2;
		y0 = Size.y / 2 - Cell.Height / 2;
		float x = x0, y = y0;
		for (int i = 0; i < RowCount; i++)
		{
            for (int j = 0; j < ColCount; j++)
			{
				_field[i, j] = new GameObject("( " + i + " , " + j + " )").AddComponent<Cell>();
				// Cell (0,0) is Down and cell (0,1) is Up, and the pattern shifts on each row.
				_field[i, j].Orientation = ((i + j) % 2 == 0) ? CellOrientation.Down : CellOrientation.Up;
				_field[i, j].Type = CellType.Free;
				_field[i, j].Load();
				_field[i, j].transform.parent = transform;
				_field[i, j].Position = new Vector3(x, y);
				// Every cell starts inactive and transparent until Load switches it on.
				_field[i, j].Active = false;
				_field[i, j].Row = i;
				_field[i, j].Col = j;
				x += Cell.Width / 2;
			}
			x = x0;
			y -= Cell.Height;
		}
	}
	
	public void Load(XmlReader reader, Level level = null)
    {
		_parentLevel = level;
        RowCount = int.Parse(reader.GetAttribute("RowCount"));
        ColCount = int.Parse(reader.GetAttribute("ColCount"));
        // Cells holds one character per cell in row-major order; '1' makes a cell active and any
        // other character makes it inactive. A string shorter than RowCount*ColCount throws.
        string cells = reader.GetAttribute("Cells");
		int cellIndex = 0;
		for (int i = 0; i < RowCount; i++)
        {
            for (int j = 0; j < ColCount; j++)
            {
				_field[i, j].Active = cells[cellIndex] == '1' ? true : false;
				cellIndex++;
            }
        }
		// Reads until the Field end tag or EOF, and hands both Obstacles and Objects elements to
		// LoadObjects.
		while ((reader.NodeType != XmlNodeType.EndElement || reader.Name != "Field") && !reader.EOF)
		{
			reader.Read();
			if(reader.NodeType == XmlNodeType.Element)
				if(reader.Name == "Obstacles" || reader.Name == "Objects")
					LoadObjects(reader);
		}
        Debug.Log("Field Loaded");
    }
	
	protected void LoadObjects(XmlReader reader)
	{
		while ((reader.NodeType != XmlNodeType.EndElement || reader.Name != "Obstacles") &&
			   (reader.NodeType != XmlNodeType.EndElement || reader.Name != "Objects") &&
			   (reader.NodeType != XmlNodeType.EndElement || reader.Name != "Field") &&
			   !reader.EOF)
		{
			reader.Read();
			if(reader.Name == "Figure")
				LoadFigure(reader);
		}
	}
	
	protected void LoadFigure(XmlReader reader)
	{
		// Every attribute must be present and an integer, or int.Parse throws. The parsed numbers
		// are cast to the enums without any range check.
		AbstractFigure.FigureType type = (AbstractFigure.FigureType)int.Parse(reader.GetAttribute("type"));
		int row = int.Parse(reader.GetAttribute("row"));
		int col = int.Parse(reader.GetAttribute("col"));
		int color = 0;
		int direction = 0;
		color = int.Parse(reader.GetAttribute("color"));
		direction = int.Parse(reader.GetAttribute("direction"));
		CreateFigure(type, (FigureColor)color, (FigureDirection)direction).Place(this, row, col);
	}
	
	public static Figure CreateFigure(AbstractFigure.FigureType type, FigureColor color, FigureDirection direction)
	{
		Figure figure = null;
		// A type with no case leaves figure null, so the next statement throws
		// NullReferenceException.
		switch (type)
		{
		case AbstractFigure.FigureType.SingleTriangle:
			figure = new GameObject("SingleTriangle").AddComponent<SingleTriangle>();
			break;
		case AbstractFigure.FigureType.Rhombus:
			figure = new GameObject("Rhombus").AddComponent<Rhombus>();
			break;
		case AbstractFigure.FigureType.Trapeze:
			figure = new GameObject("Trapeze").AddComponent<Trapeze>();
			break;
		case AbstractFigure.FigureType.BigTriangle:
			figure = new GameObject("BigTriangle").AddComponent<BigTriangle>();
			break;
		case AbstractFigure.FigureType.Herringbone:
			figure = new GameObject("Herringbone").AddComponent<Herringbone>();
			break;
		case AbstractFigure.FigureType.Pacman:
			figure = new GameObject("Pacman").AddComponent<Pacman>();
			break;
		case AbstractFigure.FigureType.Hexagon:
			figure = new GameObject("Hexagon").AddComponent<Hexagon>();
			break;
		}
		figure.IsDragguble = false;
		figure.FigureColor = color;
		figure.Direction = direction;
		figure.Load();
		return figure;
	}
	
	/// <summary>
	/// The point is measured from the top edge of row 0 and the left edge of half-width column
	/// strips. Truncation toward zero, plus the two nudges, maps points slightly past the top or
	/// right edge onto the grid. For example, with the field at the origin, the centre of cell
	/// (0,0) at (-258, 333) gives deltaY 37 (row 0) and deltaX 43 (col 1); the vertex test then
	/// moves it back to col 0.
	/// </summary>
	public bool GetIndex(Vector2 position, out int row, out int col)
	{
		float deltaY = y0 + transform.position.y - position.y + Cell.Height / 2;
		float deltaX = position.x - (x0 + transform.position.x) + Cell.Width / 2;

		row = (int)(deltaY / Cell.Height);
		col = (int)(deltaX / (Cell.Width / 2.0f));
		if(row == -1)
			row += 1;
		if(col == ColCount)
			col -= 1;
		float subX = deltaX - col * (Cell.Width / 2.0f);
		
		if (0 > row || row >= RowCount || 0 > col || col >= ColCount)
			return false;
		// In the left quarter of a strip, the slanted edge between col-1 and col runs through the
		// point. The sign of the cross product against the line through the two cells' vertices
		// tells which side the point is on. In the example, check is 0*74 - 37*43 = -1591, and
		// cell (0,1) is Up, so col drops to 0.
		if (col > 0 && col < ColCount && subX < Cell.Width / 4.0f)
		{
			Vector2 pos1 = _field[row, col - 1].Vertex;
			Vector2 pos2 = _field[row, col].Vertex;
			float check = (position.x - pos1.x) * (pos2.y - pos1.y) - (position.y - pos1.y) * (pos2.x - pos1.x);
			if (((check < 0) && _field[row, col].Orientation == CellOrientation.Up) || ((check > 0) && _field[row,col].Orientation == CellOrientation.Down))
				col -= 1;
		}
		return true;
	}

	public void OnStepMade()
	{
		CalculateCoherenceZones();
	}
	
	public void OnFigurePanChanged(AbstractFigure figure, Vector3 panDelta)
	{
		// Uses the figure's upper-left cell centre. If highlighting fails at that column, it
		// retries one column to the left.
		Vector2 upperLeftPos = figure.GetUpperLeftCenter();
		int row, col;
		bool success = GetIndex(upperLeftPos, out row, out col);
		if(success)
		{
            success = figure.HighlightShape(row, col);
		}
		if(!success && col >= 1)
		{
			col--;
			figure.HighlightShape(row, col);
		}
	}
	
    public void OnFigureDropped(AbstractFigure figure, Vector3 panDelta)
    {
        // A valid drop removes the figure from the stack, places it and reports the step.
        // Otherwise the pan is undone and the figure goes back to the stack.
        if(figure.IsPlacebleAtCurCells)
        {
            SoundManager.Instance.PlaySfx("Audio/Sfx/crystal_place");
            _parentLevel.FigureStack.RemoveFigure(figure);
            figure.Place();
            Gameplay.Instance.OnStepMade();
        }
        else
        {
			SoundManager.Instance.PlaySfx("Audio/Sfx/smth_wrong");
			figure.transform.position -= panDelta;
			figure.ReturnToStack();
		}
    }

	public void Save(XmlWriter writer)
	{
		writer.WriteStartElement("Field");
        writer.WriteAttributeString("RowCount", RowCount.ToString());
        writer.WriteAttributeString("ColCount", ColCount.ToString());
		StringBuilder cells = new StringBuilder(string.Empty, RowCount * ColCount);
        // Enumerating a 2D array goes row by row, matching the order Load reads Cells in; cells
        // past the loaded RowCount and ColCount are left out, as Load reads only those.
        foreach(Cell cell in _field)
            if(cell.Row < RowCount && cell.Col < ColCount)
                cells.Append(cell.Active ? 1 : 0);
        writer.WriteAttributeString("Cells", cells.ToString());
		writer.WriteStartElement("Objects");
		for (int i = 0; i < RowCount; i++)
		{
            for (int j = 0; j < ColCount; j++)
			{
				if(_field[i, j].Content != null)
				{
					// A Figure can be the Content of cells other than its own Row and Col. It is
					// written only from that anchor cell, so each Figure appears once, while other
					// content is written from every cell that holds it.
					if(!(_field[i, j].Content is Figure && (i != ((Figure)_field[i, j].Content).Row || j != ((Figure)_field[i, j].Content).Col)))
						_field[i, j].Content.Save(writer);
				}
			}
		}
		// Closes Objects first and then Field.
		writer.WriteEndElement();
		writer.WriteEndElement();
	}

	public override Vector2 Size
	{
		get
		{
			// The getter always computes the size from the counts and ignores what the setter
			// stored. The defaults give 86*6.5+43 = 602 by 740.
			return new Vector2(Cell.Width * (ColCount / 2f) + Cell.Width / 2, Cell.Height * RowCount);
		}
		set
		{
			base.Size = value;
		}
	}
	
	/// <summary>
	/// A depth-first flood fill over cells that hold a Figure. Sorting by row and then column makes
	/// each new group start at the first remaining cell in row-major order. Neighbours follow
	/// GetAdjacentCells: left and right in the same row, plus the row below for Up cells or the row
	/// above for Down cells.
	/// </summary>
	private void CalculateCoherenceZones()
	{
		CoherenceLists.Clear();
		Stack<Cell> colorZoneStack = new Stack<Cell>();
		int curCoherenceIndex = -1;

		List<Cell> sortedFigures = new List<Cell>((from _x in _field.OfType<Cell>() where _x != null && _x.Content is Figure select _x));
		sortedFigures.Sort(Cell.CompareByRowCol);
		while (sortedFigures.Count > 0)
		{
			if (colorZoneStack.Count == 0)
			{
				colorZoneStack.Push(sortedFigures[0]);
				
				CoherenceLists.Add(new List<Cell>());
				curCoherenceIndex++;
			}
			Cell curCell = colorZoneStack.Pop();
			// A cell can be pushed by two neighbours before it is popped, so the second pop is
			// skipped.
			if(CoherenceLists[curCoherenceIndex].Contains(curCell))
				continue;
			CoherenceLists[curCoherenceIndex].Add(curCell);
			sortedFigures.Remove(curCell);
			
			int cellRow = curCell.Row;
			int cellCol = curCell.Col;

			// Only cells not yet assigned are searched, so a visited cell is never pushed again.
			List<Cell> newCells = sortedFigures.FindAll(_x => (((Figure)_x.Content).FigureColor == ((Figure)curCell.Content).FigureColor) && (((curCell.Orientation == CellOrientation.Up && _x.Row == cellRow + 1 && _x.Col == cellCol) || (curCell.Orientation == CellOrientation.Down && _x.Row == cellRow - 1 && _x.Col == cellCol) || (_x.Row == cellRow && _x.Col == cellCol + 1) || (_x.Row == cellRow && _x.Col == cellCol - 1))));
			for (int i = 0; i < newCells.Count; i++)
				colorZoneStack.Push(newCells[i]);
		}
	}
    public void Lock(bool val)
    {
        // Every cell is set, including inactive ones; the Locked setter recolours only cells that
        // are not inactive.
        foreach(Cell cell in _field)
            cell.Locked = val;
    }

    public void Unlock(int row, int col)
    {
        _field[row, col].Locked = false;
    }
	
	public void Appear()
	{
		SoundManager.Instance.PlaySfx("Audio/Sfx/field_appear");
		foreach(Cell cell in _field)
		{
			if(cell.Type != CellType.Inactive)
			{
                // The delay and duration are in tenths of a second, drawn per cell so that cells
                // pop in at different moments.
                float showFieldDelay = Help.Random.Next(2, 11) / 10f;
				float showFieldDuration = Help.Random.Next(2, 4) / 10f;
				cell.Color = new Color(cell.Color.r, cell.Color.g, cell.Color.b, 0);
				cell.Scale = new Vector3(1.5f, 1.5f, 1f);
				AbstractObject[] objects = cell.transform.GetComponentsInChildren<AbstractObject>();
				foreach(AbstractObject obj in objects)
				{
					// Each child's current alpha is kept so it fades back to that value rather
					// than to 1.
					float opacity = obj.Color.a;
					obj.Color = Palette.Transparent;
					obj.Scale = new Vector3(1.5f, 1.5f, 1f);
					obj.RunAction(new ActionSequence(new ActionDelay(showFieldDelay),
                                                     new ActionUnion(new ActionOpacityTo(opacity, showFieldDuration),
                                                                     new ActionScaleTo(1, showFieldDuration, Axes.All))));
				}
				cell.RunAction(new ActionSequence(new ActionDelay(showFieldDelay),
                                                  new ActionUnion(new ActionOpacityTo(1, showFieldDuration),
                                                                  new ActionScaleTo(1, showFieldDuration, Axes.All))));
			}
		}
		RunAction(new ActionSequence(new ActionDelay(1.2f), new ActionCallFunc(_x => AddStroke())));
	}
	
	public bool HasFreeCells()
	{
		foreach(Cell cell in _field)
		{
			// A cell counts as free when it is not inactive and holds no Content.
			if(cell.Type != CellType.Inactive && cell.Content == null)
				return true;
		}
		return false;
	}
	
	public void ChangeTheme()
	{
		foreach(Cell cell in _field)
		{
			cell.ChangeTheme();
		}
	}
	
	public void ColorBlinedSwitched(bool clorBlindnessEnabled)
	{
		for (int i = 0; i < RowCount; i++)
		{
            for (int j = 0; j < ColCount; j++)
			{
				if(_field[i, j].Content != null && _field[i, j].Content is Figure)
				{
					Figure figure = (Figure)_field[i, j].Content;
					// Only the anchor cell toggles the icons, so each Figure switches once.
					if(!(i != figure.Row || j != figure.Col))
					{
						figure.SwitchBlindIcons(clorBlindnessEnabled);
					}
				}
			}
		}
	}
	
	public void AddStroke()
	{
		for (int i = 0; i < RowCount; i++)
		{
            for (int j = 0; j < ColCount; j++)
			{
				if(_field[i, j].Active)
				{
					List<Cell> cells = _field[i, j].GetAdjacentCells();
					// An active cell with fewer than three active neighbours lies on the border of
					// the active area, so it gets a stroke; Cell.AddStroke ignores repeat calls.
					if(cells.Count < 3)
						_field[i, j].AddStroke();
				}
			}
		}
	}
}
