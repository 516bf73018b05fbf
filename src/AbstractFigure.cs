/*
 * Base class for draggable pieces, driven by touch gestures. When IsDragguble is set, Load adds a
 * circle collider to the sprite and adds tap and pan gestures to the figure. A tap turns the
 * figure unless rotation is locked. A pan moves it and adds each step to _panProgress, which goes
 * to OnPanChange while dragging and to OnDrop on release; a cancelled or failed pan undoes that
 * offset and calls ReturnToStack. Subclasses fill Cells in HighlightShape, and HighlightCells
 * tints them. Place detaches the gestures, and subclasses raise Placed through onPlace.
 */
using System;
using System.Collections.Generic;
using TouchScript.Gestures;
using UnityEngine;
using TouchScript.Gestures.Simple;

public abstract class AbstractFigure : AbstractObject
{
    public enum FigureType
    {
        SingleTriangle,
        Rhombus,
        Trapeze,
        Herringbone,
        BigTriangle,
        Pacman,
        Hexagon,
        AntiSingleTriangle,
        AntiRhombus,
        AntiTrapeze,
        AntiHerringbone,
        AntiBigTriangle,
        AntiPacman,
        AntiHexagon
    }

    public const float COLLIDER_MIN_SIZE = 180f;
    /// <summary>
    /// When false, Load adds no collider or gestures, so the figure can be neither tapped nor
    /// dragged; Figure.CreateFragment clears it for split pieces.
    /// </summary>
    public bool IsDragguble = true;

    public bool IsMoveLocked;
    public bool IsRotateLocked;
    /// <summary>
    /// Holds the cells found by the last HighlightShape during a drag, then the cells the figure
    /// occupies once placed; ClearHighlightedCells creates it when null.
    /// </summary>
    public List<Cell> Cells;
    /// <summary>
    /// Result of the last HighlightShape; HighlightCells picks Palette.Permit or Palette.Deny from
    /// it.
    /// </summary>
    public bool IsPlacebleAtCurCells;
    public FigureHandler OnDrop;
    public FigureHandler OnPanChange;
    public FigureType Type;

    protected CircleCollider2D _collider;
    protected SimplePanGesture _pan;
    protected TapGesture _tap;
    /// <summary>
    /// Total offset since the pan began, including the first jump to the finger, so a cancelled pan
    /// can be undone by subtracting it.
    /// </summary>
    protected Vector3 _panProgress;

    public event Action Placed;

    /// <summary>
    /// The null check lets the event fire safely when nobody has subscribed.
    /// </summary>
    protected void onPlace()
    {
        if (Placed != null)
            Placed();
    }

    protected virtual void Awake()
    {
        Direction = FigureDirection.Down;
        _atlasString = "Atlases/UI Data/UI";
    }

    public abstract void Turn(bool clockwise = true);

    protected void OnTap(object sender, EventArgs e)
    {
        if (IsRotateLocked == false)
            Turn();
    }

    public abstract bool HighlightShape(int fieldRow, int fieldCol);

    /// <summary>
    /// Ignores every pan state while IsMoveLocked is set, so a locked figure neither moves nor
    /// reports drops.
    /// </summary>
    protected void OnPanStateChanged(object sender, EventArgs e)
    {
        if (IsMoveLocked == true)
        {
            return;
        }
        switch (_pan.State)
        {
            case Gesture.GestureState.Began:
                // The finger point is turned into world space, made relative to the parent and
                // offset by (0, 150, -1); the jump from the old Position seeds _panProgress.
                // Example: Position (0,0,0) and finger at (100,50,0) relative to the parent give
                // pos (100,200,-1), and that is also the starting progress.
                var cam = Camera.main;

                var fingerPosition = cam.ScreenToWorldPoint(_pan.ScreenPosition);
                var pos = fingerPosition - transform.parent.position + new Vector3(0, 150, -1);

                _panProgress = pos - Position;

                Position = pos;
                // Restores the scale used in the stack and stops running actions such as the
                // bounce from ReturnToStack before the drag goes on.
                SetNormalScale();
                StopAllActions();
                break;
            case Gesture.GestureState.Changed:
                // The same delta is added to both values, so _panProgress stays equal to the
                // distance moved since the drag began.
                _panProgress += _pan.LocalDeltaPosition;
                Position += _pan.LocalDeltaPosition;

                if (OnPanChange != null)
                    OnPanChange(this, _panProgress);

                break;
            case Gesture.GestureState.Ended:
                // The drop handler decides what happens with the figure; _isTurning is cleared so
                // that Turn does not go on ignoring later taps.
                if (OnDrop != null)
                    OnDrop(this, _panProgress);
                _panProgress = Vector3.zero;
                _isTurning = false;
                break;
            case Gesture.GestureState.Cancelled:
            case Gesture.GestureState.Failed:
                // Subtracting the whole offset puts the figure back where it was before the drag,
                // and then it bounces back into the stack.
                Position -= _panProgress;

                _panProgress = Vector3.zero;

                ReturnToStack();
                break;
            default:
                // Any other state only drops the offset that has built up.
                _panProgress = Vector3.zero;
                break;
        }
    }

    /// <summary>
    /// Un-highlights the cells, unhooks both gesture handlers and destroys the tap component so a
    /// placed figure can no longer be turned, then resets both scales to 1.
    /// </summary>
    public virtual void Place()
    {
        TurnOutTheLight();
        _pan.StateChanged -= OnPanStateChanged;
        _tap.Tapped -= OnTap;
        Destroy(_tap);
        _objectSprite.Scale = new Vector3(1, 1, 1);
        Scale = new Vector3(1, 1, 1);
    }

    public override void Load()
    {
        base.Load();

        // A non-draggable figure stops here, so _collider, _tap and _pan stay unset for it.
        if (IsDragguble == false) return;

        _collider = _objectSprite.gameObject.AddComponent<CircleCollider2D>();

        var size = Math.Min(Gameplay.Instance.CurLevel.FigureStack.ItemWidth, _objectSprite.Size.x);

        if (size < COLLIDER_MIN_SIZE)
            size = COLLIDER_MIN_SIZE;

        _collider.radius = 90;
        _collider.offset = Vector2.zero;

        // The gestures go on the figure's own object, while the collider sits on the sprite's
        // object.
        _tap = gameObject.AddComponent<TapGesture>();
        _pan = gameObject.AddComponent<SimplePanGesture>();

        // OnPanStateChanged and OnTap are subscribed only here, which is why Place unsubscribes
        // them.
        _pan.StateChanged += OnPanStateChanged;
        _tap.Tapped += OnTap;
    }

    public virtual void ReturnToStack()
    {
        // Removes the drag highlight, then plays a bounce action on the figure.
        ClearHighlightedCells();
        RunAction(Help.BounceAction(0.8f, 1f, 1f));
    }

    /// <summary>
    /// Sets scale of triangles. We need it because figure in stack is drawn with another scale
    /// and we should restore default scale of the figure before highlighting.
    /// </summary>
    public virtual void SetNormalScale()
    {
        _objectSprite.Scale = new Vector3(1, 1, 1);
    }

    public override Vector2 Size
    {
        // Reads the sprite's size when the sprite exists, otherwise the base value; the setter
        // writes to both.
        get
        {
            if (_objectSprite)
                return _objectSprite.Size;

            return base.Size;
        }
        set
        {
            if (_objectSprite)
                _objectSprite.Size = value;

            base.Size = value;
        }
    }

    public override Color Color
    {
        get { return base.Color; }
        set
        {
            if (_objectSprite)
            {
                _objectSprite.Color = value;
            }
            base.Color = value;
        }
    }

    /// <summary>
    /// panDelta is the accumulated _panProgress, not the movement of one frame.
    /// </summary>
    public delegate void FigureHandler(AbstractFigure figure, Vector3 panDelta);

    protected void ClearHighlightedCells()
    {
        // Creating the list here keeps the loop in TurnOutTheLight from running over null.
        if (Cells == null)
            Cells = new List<Cell>();

        TurnOutTheLight();

        Cells.Clear();
    }

    /// <summary>
    /// Sets the content of each listed cell back to white; the caller must make sure Cells is not
    /// null.
    /// </summary>
    protected void TurnOutTheLight()
    {
        foreach (var cell in Cells)
        {
            cell.Locked = cell.Locked;
            if (cell.Content != null)
            {
                cell.Content.Color = Color.white;
            }
        }
    }

    protected void HighlightCells()
    {
        // Every listed cell and its content get the same color, green-lit or denied as a group.
        var color = IsPlacebleAtCurCells ? Palette.Permit : Palette.Deny;

        foreach (var cell in Cells)
        {
            cell.Color = color;
            if (cell.Content != null)
            {
                cell.Content.Color = color;
            }
        }
    }
}
