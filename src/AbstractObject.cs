/*
 * Base for board objects that pair a KSprite with an AbstractShape and keep both in step with a
 * FigureDirection. Load expects _atlasString and Direction to be set already: it builds the child
 * sprite, takes its frame from the subclass's GetSpriteName, then sets the shape for that
 * direction. SetPosition and GetUpperLeftCenter work together so that the shape's upper-left cell
 * lands on a field cell's centre. Turn changes Direction only when a delayed action fires, and the
 * _isTurning flag rejects any turn requested before then.
 */
using System;
using System.Xml;
using UnityEngine;
using Alpha;
using Color = UnityEngine.Color;

/// <summary>
/// Object class - base
/// </summary>
public abstract class AbstractObject : UnityObject
{
    [SerializeField]
    protected AbstractShape _shape;

    [SerializeField]
    protected KSprite _objectSprite;

    /// <summary>
    /// Флаг состояния поворота
    /// </summary>
    protected bool _isTurning = false;

    /// <summary>
    /// Атлас с которым работает фигура
    /// </summary>
    protected string _atlasString;

    /// <summary>
    /// Напрваление поворота объекта
    /// Тип: FigureDirection
    /// </summary>
    [SerializeField]
    protected FigureDirection _direction;

    public FigureDirection Direction
    {
        get 
        {
            return _direction;
        }
        set
        {
            _direction = value;
            // The shape is updated only when one is assigned; without it, only the stored
            // direction changes.
            if(_shape != null)
                _shape.Direction = value;
        }
    }

    public abstract void Save(XmlWriter writer);

    public virtual void Load()
    {
        _objectSprite = new GameObject("_objectSprite").AddComponent<KSprite>();
        _objectSprite.Load (_atlasString, GetSpriteName(Direction));
        _objectSprite.transform.parent = transform;
        _objectSprite.Position = new Vector3 (0, 0);
        SetShape(Direction);
    }
	/// <summary>
    /// Устанавливает форму фигуры, в зависимости от ориентации
	/// </summary>
	/// <param name='direction'>
    /// Ориентация фигуры
    /// Тип: FigureDirection
	/// </param>
    protected void SetShape(FigureDirection direction)
    {
        _shape.SetShape(direction);
    }

    protected abstract string GetSpriteName(FigureDirection direction);

    public abstract bool CanBePlaced(int fieldRow, int fieldCol);

    public abstract void Place(int fieldRow, int fieldCol);

    public virtual void Crumble()
    {
        Destroy(gameObject);
    }

    protected float _zPosition = -1f;

    protected virtual void SetPosition(Cell fieldCell)
    {
		Vector3 targetPosition = fieldCell.CenterPosition;
		Vector3 curObjectPosition = _objectSprite.transform.position;
		// This is the offset from the upper-left cell's centre to the sprite origin, so adding it
		// to the target cell centre moves that cell onto the target; _zPosition (default -1)
		// shifts the sprite on z.
		Vector3 figurePivotOffset = curObjectPosition - GetUpperLeftCenter() + new Vector3(0, 0, _zPosition);
        Position = new Vector3();
        _objectSprite.transform.position = targetPosition + figurePivotOffset;
    }

    public virtual Vector3 GetUpperLeftCenter()
    {
        int row, col;
        _shape.UpperLeftCell(out row, out col);
		// Columns sit half a cell width (43) apart and rows a full height (74). For example, row
		// 0, col 1 gives (0, 37, 0), and row 1, col 3 gives (86, -37, 0).
		return _objectSprite.transform.position + new Vector3((col - 1) * (Cell.Width / 2), (0.5f - row) * Cell.Height, 0);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        StopAllActions();
    }

    public virtual void Turn(float angle, float duration)
    {
        if(_isTurning)
            return;
		_isTurning = true;
        // The cast applies to angle before the division, so each 60 degrees is one step: 120 gives
        // 2, and 90 gives 1.
        int stepCount = (int)angle / 60;
        Array DirectionValues = Enum.GetValues(typeof(FigureDirection));
        // The result is wrapped into the count of FigureDirection values. For example, with L
        // values, Direction 1 and 2 steps gives -1, which becomes L-1.
        int nextDirection = ((int)Direction - stepCount) % DirectionValues.Length;
        if(nextDirection < 0)
            nextDirection += DirectionValues.Length;
        // The new direction and the cleared flag take effect 0.01 s after duration ends.
        RunAction(
			new ActionSequence(
				new ActionDelay(duration + 0.01f), 
		            new ActionCallFunc (_x =>
		            {
					Direction = (FigureDirection)nextDirection;
					_isTurning = false;
				}
			)
		));
    }
}
