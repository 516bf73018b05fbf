using System;
using System.Collections.Generic;
using UnityEngine;

using Alpha;
using Color = UnityEngine.Color;

/// <summary>
/// Структура представления ячейки поля
/// </summary>
public struct CellStruct
{
	public CellOrientation Orientation;
	public CellType Type;
}

/// <summary>
/// Класс ячейки игрового поля. Наследуется от UnityObject
/// </summary>
public class Cell : UnityObject
{
	/// <summary>
	/// Cell size in world units; neighbouring triangles overlap horizontally by half a width.
	/// </summary>
	public static readonly float Height = 74f;
	public static readonly float Width = 86f;
	
	/// <summary>
    /// Структура определяющая свойства ячейки
    /// </summary>
	protected CellStruct _cell;

	private bool _isLocked = false;
	private KSprite _stroke;
	
	private KSprite _sprite;
	
	/// <summary>
    /// Объект, находящийся в ячейке
    /// </summary>
	public AbstractObject Content = null;
	
	private Color _startColor;
	
	public int Row = -1;
	public int Col = -1;
	
	public bool Locked
	{
		get
		{
			return _isLocked;
		}
		set
		{
			_isLocked = value;
			// Inactive cells stay transparent; locking darkens the start colour to half its RGB,
			// keeping alpha.
			if(Type != CellType.Inactive)
			{
				Color = GetColor();
				if(value)
					Color = new Color(Color.r/2, Color.g/2, Color.b/2, Color.a);
			}
		}
	}
	
	public void SetStartColor(Color val)
	{
		_startColor = val;
	}
	
	public CellOrientation Orientation
	{
		get
	    {
	        return _cell.Orientation;
	    }
	    set
	    {
	        _cell.Orientation = value;
	    }
	}
	
	public CellType Type
	{
		get
	    {
	        return _cell.Type;
	    }
	    set
	    {
	        _cell.Type = value;
	    }
	}
	
	public void FlipOrientation()
	{
		if(Orientation == CellOrientation.Up)
			Orientation = CellOrientation.Down;
		else
			Orientation = CellOrientation.Up;
	}
	
	public bool Active
	{
		get
		{
			// Full cells still count as active; only Inactive cells are excluded.
			return Type == CellType.Free || Type == CellType.Full;
		}
		set
		{
			if(value)
			{
				Color = GetColor();
				Type = CellType.Free;
			}
			else
			{
				Color = Palette.Transparent;
				Type = CellType.Inactive;
			}
			// Changing activity destroys any content, but Content itself is not reset to null
			// here.
			if(Content != null)
            {
				Destroy(Content.gameObject);
			}
		}
	}

	/// <summary>
	/// Функция сравнивания ячеек по координатам
	/// </summary>
	/// <param name='x'>
	/// Первая ячейка для сравнения
	/// </param>
	/// <param name='y'>
	/// Вторая ячейка
	/// </param>
	public static int CompareByRowCol(Cell x, Cell y)
	{
		if(x.Row < y.Row)
			return -1;
		if(x.Row > y.Row)
			return 1;
		if(x.Col < y.Col)
			return -1;
		if(x.Col > y.Col)
			return 1;
		return 0;
	}

	/// <summary>
    /// Функция вызывает при создании экземпляра класса. Устанавливает тип ячейки в свободна.
	/// </summary>
	protected void Awake()
	{
		Type = CellType.Free;
	}
	
	public void Load()
	{
		_sprite = gameObject.AddComponent<KSprite>();
		// The sprite depends on Orientation, so Orientation must be set before Load is called.
		string spriteName = (Orientation == CellOrientation.Up) ? "cell_up" : "cell_down";
		_sprite.Load("Atlases/UI Data/UI", spriteName);
		_startColor = Help.GetCellColor(Orientation == CellOrientation.Up);
		_sprite.Color = _startColor;
	}
	
	public List<Cell> GetAdjacentCells()
	{
		Field field = transform.GetComponentInParent<Field>();
		List<Cell> cells = new List<Cell>();
		// Left and right neighbours always share an edge; the third edge is below for Up cells and
		// above for Down cells.
		if(this.Col > 0)
			if(field[this.Row, this.Col - 1].Active)
				cells.Add(field[this.Row, this.Col - 1]);
		// Only active neighbours are returned, so a cell on the board edge or beside a hole has
		// fewer than three.
		if(this.Col < field.ColCount - 1)
			if(field[this.Row, this.Col + 1].Active)
				cells.Add(field[this.Row, this.Col + 1]);
		if(this.Orientation == CellOrientation.Up)
		{
			if(Row < field.RowCount - 1)
				if(field[this.Row + 1, this.Col].Active)
					cells.Add(field[this.Row + 1, this.Col]);
		} 
		else if(this.Orientation == CellOrientation.Down)
		{
			if(Row > 0)
				if(field[this.Row - 1, this.Col].Active)
					cells.Add(field[this.Row - 1, this.Col]);
		}
		return cells;
	}

	/// <summary>
    /// Очищает ячейку от объекта, не уничтожая его. Тип ячейки выставляется в свободна.
	/// </summary>
	public void ClearContent()
	{
		Content = null;
		Type = CellType.Free;
		Color = GetColor();
	}
	
	/// <summary>
    /// Заполняет ячейку объектом
	/// </summary>
	/// <param name='obj'>
    /// Объект для размещения в ячейке
	/// </param>
	public void Fill(AbstractObject obj)
	{
		Type = CellType.Full;
		Content = obj;
	}

	/// <summary>
    /// Переопределяет цвет объекта ячейки.
	/// </summary>
	public override Color Color
	{
		get {
            return base.Color;
        }
		set {
			if(_sprite)
				_sprite.Color = value;
			base.Color = value;
		}
	}

	/// <summary>
    /// Определяет вершину - верхнюю или нижнюю в зависимости от ориентации ячейки
	/// </summary>
	public Vector2 Vertex
	{
		get
		{
			Vector2 vertex = new Vector2(transform.position.x, transform.position.y);
			if(Orientation == CellOrientation.Up)
				vertex += new Vector2(0, Height / 2);
			else
				vertex -= new Vector2(0, Height / 2);
			return vertex;
		}
	}
	
	/// <summary>
    /// Определяет центр ячейки
	/// </summary>
	public Vector3 CenterPosition 
    { get{
		float xOffsetFromGap = 11;
		float yOffset = 19;
		// Takes the parent's rotation counted the other way and picks one of three 60-degree
		// sectors; e.g. a parent at 300° gives angle 60, sector 1.
		float angle = 360 - (int)transform.parent.rotation.eulerAngles.z;
		float x = transform.position.x;
		float y = transform.position.y;
		// Sector 0 keeps the transform position; sectors 1 and 2 shift by 11 and 19 units toward
		// the triangle's centre, in opposite directions for Up and Down.
		int sector = (int) (angle / 60) % 3;
		if (sector == 1)
		{
			if (Orientation == CellOrientation.Up)
			{
				x += xOffsetFromGap;
				y += yOffset;
			} else
			{
				x -= xOffsetFromGap;
				y -= yOffset;
			}
		} else if (sector == 2)
		{
			if (Orientation == CellOrientation.Up)
			{
				x -= xOffsetFromGap;
				y += yOffset;
			} else
			{
				x += xOffsetFromGap;
				y -= yOffset;
			}
		}
		return new Vector3(x, y, transform.position.z);
	}}

	public Color GetColor()
	{
		return _startColor;
	}
	
	public void AddStroke()
	{
		if(_stroke != null)
			return;
		_stroke = new GameObject("stroke").AddComponent<KSprite>();
		_stroke.Load("Atlases/UI Data/UI", "stroke");
		// Starts fully transparent (alpha reduced by 1) and fades in over 0.2 s.
		_stroke.Color = Help.GetStrokeColor() - new Color(0, 0, 0, 1);
		_stroke.transform.parent = transform;
		_stroke.transform.localPosition = new Vector3(0, 0, 1);
		_stroke.Scale = new Vector3(1, 1, 1);
		if(Orientation == CellOrientation.Down)
			_stroke.transform.Rotate(new Vector3(0, 0, 180));
		_stroke.RunAction(new ActionOpacityTo(1, 0.2f));
	}
	
	public void ChangeTheme()
	{
		if(Active)
		{
			// Stops any running colour action so the new transition does not fight it.
			StopAllActions();
			Color newColor = Help.GetCellColor(Orientation == CellOrientation.Up);
			SetStartColor(newColor);
			// A locked cell stays darkened to half its RGB, as Locked sets it.
			if(Locked)
				newColor = new Color(newColor.r/2, newColor.g/2, newColor.b/2, newColor.a);
			RunAction(new ActionColorTo(newColor, Help.ThemeTransitionTime));
			if(_stroke != null)
			{
				_stroke.StopAllActions();
				_stroke.RunAction(new ActionColorTo(Help.GetStrokeColor(), Help.ThemeTransitionTime));
			}
		}
	}
}
