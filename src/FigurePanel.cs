/*
 * Keeps a row of upcoming figures on a tape strip, refills it after each step and lets the player
 * skip the current figures. Load() builds the tape and skip button, turns the per-type and
 * per-color percentages into running borders, lays out slot positions and then calls Supply.
 * Supply creates missing figures through a FigureCreator and tweens every figure to its slot. New
 * figures come first from the predefined queue filled by ReadPredefinedStack, then from weighted
 * random picks. Load(XmlReader) must run before Load() for its chances to reach the borders, and
 * Save writes the same elements back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Alpha;
using UnityEngine;
using Random = System.Random;

public class FigurePanel : UnityObject
{
    #region Fields

    /// <summary>
    /// Figures read from a level's PredefinedStack; CreateRandomAbstractFigure dequeues from it
    /// before any random pick, and it stays null until ReadPredefinedStack runs.
    /// </summary>
    public Queue<AbstractFigure> _predefFigures;
    public float Offset = 20f;
    public int Count = 3;
    public float ItemWidth = 20f;
    /// <summary>
    /// Per-type percentages in FigureType order; Awake replaces it with a zero-filled array, so its
    /// values come from Load(XmlReader).
    /// </summary>
    public float[] FigureChanses;
    /// <summary>
    /// Running sums of FigureChanses, e.g. {50, 30, 20} becomes {50, 80, 100}; GetRandomType
    /// compares a roll from 0 to 99 against them.
    /// </summary>
    private float[] _figureChanceBorders;
    /// <summary>
    /// Per-color percentages, one fewer than the FigureColor values because GetRandomColor skips
    /// one enum position.
    /// </summary>
    public float[] ColorChanses;
    private float[] _colorChanceBorders;
    /// <summary>
    /// Left edge of the slot row and right bound of the usable area, both set by
    /// CalculatePositions; new figures start just past _xmax.
    /// </summary>
    protected float _xmin = 0f;
    protected float _xmax = 0f;
    protected List<AbstractFigure> _figures;
    /// <summary>
    /// Slot centers from CalculatePositions; Supply indexes it by figure index, so it must hold at
    /// least Count entries.
    /// </summary>
    protected List<Vector3> _positions;
    private Array _figureColors;
    private Array _figuresTypes;
    private Array _figureDirections;
    private KSprite _tape;
    public KSpriteButton SkipButton;
    /// <summary>
    /// The skip button's running half-turn, reset to null when it ends, so a new press can stop it
    /// before starting another.
    /// </summary>
    private Alpha.Action _skipRotation;
    /// <summary>
    /// Checked by the skip button handler and set by LockSkipButton.
    /// </summary>
    private bool _isSkipLocked;
    /// <summary>
    /// Stored so figures created later start with the same move and rotate locks.
    /// </summary>
    private bool _isMoveLocked;
    private bool _isRotateLocked;
    /// <summary>
    /// Called by Supply to make one figure whenever a slot has none.
    /// </summary>
    protected delegate AbstractFigure FigureCreator();

    #endregion // Fields

    /// <summary>
    /// Sizes every chance array from the enums; this must happen before Load(XmlReader) fills them.
    /// </summary>
    protected void Awake()
    {
        _figures = new List<AbstractFigure>();
        _positions = new List<Vector3>();
        _figuresTypes = Enum.GetValues(typeof(AbstractFigure.FigureType));
        _figureChanceBorders = new float[_figuresTypes.Length];
        FigureChanses = new float[_figuresTypes.Length];
        _figureColors = Enum.GetValues(typeof(FigureColor));
        ColorChanses = new float[_figureColors.Length - 1];
        _colorChanceBorders = new float[_figureColors.Length - 1];
        _figureDirections = Enum.GetValues(typeof(FigureDirection));
    }

    /// <summary>
    /// Creates the skip button as a child of the panel and wires its press handler.
    /// </summary>
    protected void LoadSkipButton()
    {
        SkipButton = new GameObject("skipButton").AddComponent<KSpriteButton>();
        SkipButton.CollectionPath = "Atlases/UI Data/UI";
        SkipButton.NormalSpritePath = "skip_button";
        SkipButton.Load();
        SkipButton.OnPressed += (sender, e) =>
        {//Skip figure
            // While locked, presses are ignored with no sound, no step and no spin.
            if (!_isSkipLocked)
            {
                SoundManager.Instance.PlaySfx("Audio/Sfx/skip_pressed", false);
                Gameplay.Instance.OnStepMade(true);
                // Stopping the running spin first keeps two rotations from stacking; the callback
                // at the end of the new sequence clears the field.
                if (_skipRotation != null)
                    SkipButton.StopAction(_skipRotation);
                _skipRotation = new ActionSequence(
                    new ActionEaseExponentialOut(new ActionRotateBy(new Vector3(0f, 0f, -180f), 1f)),
                    new ActionCallFunc(_x => { _skipRotation = null; }));
                SkipButton.RunAction(_skipRotation);
            }
        };
        SkipButton.transform.parent = transform;
        // Places the button one button width in from the right half-screen edge, e.g. screen width
        // 640 and button width 40 give x = 280.
        SkipButton.Position = new Vector3(Help.ScreenSize.x/2 - SkipButton.Size.x, 0f, -0.5f);
    }

    /// <summary>
    /// Order matters: the skip button must exist before CalculatePositions reads its size, and the
    /// borders must be built before Supply picks random figures.
    /// </summary>
    public void Load()
    {
        _tape = new GameObject("tape").AddComponent<KSprite>();
        _tape.Load("Atlases/UI Data/UI", "tape");
        _tape.transform.parent = transform;
        _tape.Position = new Vector3(-Help.TargetScreenSize.x/2f, 60f, -0.1f);
        // Stretches the tape to the target screen width, e.g. a target width of 640 over a
        // 320-wide sprite gives scale 2.
        float scale = Help.TargetScreenSize.x/_tape.Size.x;
        _tape.Scale = new Vector3(scale, 1f, 1f);
        _tape.Color = GetThemeTapeColor();

        LoadSkipButton();
        CalculateChanses();
        CalculatePositions(Count);
        Supply(Count, CreateRandomAbstractFigure);
    }

    /// <summary>
    /// Splits the width left after both offsets and one and a half skip-button widths into
    /// figureCount slots of width 2*dx and centers one figure in each. Example: Size.x 600, Offset
    /// 20 and button width 40 give usableWidth 500, dx 83.33, ItemWidth 166.67, _xmin -280, _xmax
    /// 200 and centers -196.67, -30 and 136.67.
    /// </summary>
    protected void CalculatePositions(int figureCount)
    {
        _xmin = -Size.x/2 + Offset;
        _xmax = Size.x/2 - Offset - SkipButton.Size.x*2;
        float usableWidth = Size.x - 2*Offset - SkipButton.Size.x*1.5f;
        float dx = usableWidth/(2*figureCount);
        ItemWidth = 2*dx;
        float px = _xmin + dx;
        // Positions are appended rather than replaced, so Clear must run before they are computed
        // again; a slot is added only while its center is left of _xmax.
        while (px < _xmax && _figures.Count < figureCount)
        {
            Vector3 pos = new Vector3(px, 0, -1);
            _positions.Add(pos);
            px = px + 2*dx;
        }
    }

    /// <summary>
    /// Empties the slots and crumbles every shown figure; the predefined queue is left untouched.
    /// </summary>
    protected void Clear()
    {
        _positions.Clear();
        foreach (AbstractFigure figure in _figures)
            figure.Crumble();
        _figures.Clear();
    }

    /// <summary>
    /// Reads child elements until the FigureStack end tag; elements other than Count, Colors,
    /// Figures and PredefinedStack are passed over.
    /// </summary>
    public void Load(XmlReader reader)
    {
        while (!((reader.NodeType == XmlNodeType.EndElement) && (reader.Name == "FigureStack")))
        {
            reader.Read();
            if (reader.NodeType == XmlNodeType.Element)
            {
                if (reader.Name == "Count")
                {
                    reader.Read();
                    // Read moves onto the text node that holds the number.
                    Count = Int32.Parse(reader.Value);
                }
                else if (reader.Name == "Colors")
                {
                    // Color values are taken in order, not by element name, and text beyond the
                    // array length is dropped.
                    int i = 0;
                    while (!((reader.NodeType == XmlNodeType.EndElement) && (reader.Name == "Colors")))
                    {
                        reader.Read();
                        if ((reader.NodeType == XmlNodeType.Text) && (i < ColorChanses.Length))
                        {
                            ColorChanses[i] = Single.Parse(reader.Value);
                            i++;
                        }
                    }
                }
                else if (reader.Name == "Figures")
                {
                    // Figure values fill FigureChanses the same way, in FigureType order.
                    int i = 0;
                    while (!((reader.NodeType == XmlNodeType.EndElement) && (reader.Name == "Figures")))
                    {
                        reader.Read();
                        if ((reader.NodeType == XmlNodeType.Text) && (i < FigureChanses.Length))
                        {

                            FigureChanses[i] = Single.Parse(reader.Value);
                            i++;
                        }
                    }
                }
                else if (reader.Name == "PredefinedStack")
                {
                    ReadPredefinedStack(reader);
                }
            }

        }
    }

    /// <summary>
    /// Turns each chance array into running totals so one roll picks an index; if the totals stay
    /// below 100, higher rolls fall back to index 0 in the pickers.
    /// </summary>
    protected void CalculateChanses()
    {
        for (int i = 0; i < FigureChanses.Length; i++)
        {
            _figureChanceBorders[i] = FigureChanses[i];
            if (i > 0)
                _figureChanceBorders[i] += _figureChanceBorders[i - 1];
        }

        for (int i = 0; i < ColorChanses.Length; i++)
        {
            _colorChanceBorders[i] = ColorChanses[i];
            if (i > 0)
                _colorChanceBorders[i] += _colorChanceBorders[i - 1];
        }
    }

    /// <summary>
    /// Drops a figure from the list without crumbling it; the next Supply slides the later figures
    /// down one slot and adds a new one at the end.
    /// </summary>
    public void RemoveFigure(AbstractFigure figure)
    {
        _figures.Remove(figure);
    }


    /// <summary>
    /// Crumbles and removes the first crumbleCount figures, going from the highest index down so
    /// the lower indices stay valid; crumbleCount must not exceed the figure count.
    /// </summary>
    public void CrumbleFigures(int crumbleCount)
    {
        if (_figures.Count > 0)
        {
            for (int i = crumbleCount - 1; i >= 0; i--)
            {
                _figures[i].Crumble();
                _figures.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Refills the row up to Count after a step.
    /// </summary>
    public void OnStepMade()
    {
        Supply(Count, CreateRandomAbstractFigure);
    }

    /// <summary>
    /// Creates a figure for each missing slot, starting it off to the right at _xmax + i*10, then
    /// tweens every figure to its slot over half a second, so figures already shown also slide
    /// after a removal.
    /// </summary>
    protected void Supply(int count, FigureCreator figureCreator)
    {
        for (int i = 0; i < count; i++)
        {
            if (i >= _figures.Count)
            {
                AbstractFigure figure = figureCreator();
                figure.Position = new Vector3(_xmax + i*10, 0f, -1f);
                _figures.Add(figure);
            }
            _figures[i].RunAction(new ActionEaseElasticOut(new ActionPositionTo(_positions[i], 0.5f), (float) Math.PI/4));
        }
    }

    /// <summary>
    /// Rolls 0 to 99 and takes the first type whose running border is above the roll; e.g. borders
    /// {50, 80, 100} and a roll of 65 give index 1.
    /// </summary>
    protected AbstractFigure.FigureType GetRandomType()
    {
        int chance = Help.Random.Next(0, 100);
        int typeIndex = 0;
        for (int i = 0; i < _figureChanceBorders.Length; i++)
        {
            if (chance < _figureChanceBorders[i])
            {
                typeIndex = i;
                break;
            }
        }
        return (AbstractFigure.FigureType) _figuresTypes.GetValue(typeIndex);
    }

    /// <summary>
    /// Picks like GetRandomType, but indices of 4 and above move up by one, so enum position 4 is
    /// never returned; if no border is above the roll, position 0 is returned.
    /// </summary>
    public FigureColor GetRandomColor()
    {
        int chance = Help.Random.Next(0, 100);
        int colorIndex = 0;
        for (int i = 0; i < _colorChanceBorders.Length; i++)
        {
            if (chance < _colorChanceBorders[i])
            {
                colorIndex = i;
                //Filter enum to avoid none type
                if (colorIndex >= 4)
                    colorIndex += 1;
                break;
            }
        }
        return (FigureColor) _figureColors.GetValue(colorIndex);
    }

    /// <summary>
    /// Builds a figure for the folded type, wires its drop and pan events to the current level's
    /// field, sets its type, direction and color, loads it, returns it to the stack and applies the
    /// panel's stored locks.
    /// </summary>
    protected AbstractFigure CreateAbstractFigure(AbstractFigure.FigureType type, FigureDirection direction,
                                                  FigureColor randomColor = FigureColor.None)
    {
        AbstractFigure figure = null;
        // An Anti type is made as its base type, seven places before it in the enum.
        if ((int) type > 6)
            type = (AbstractFigure.FigureType) ((int) type - 7);
        switch (type)
        {
            case AbstractFigure.FigureType.SingleTriangle:
                figure = new GameObject(type.ToString()).AddComponent<SingleTriangle>();
                break;
            case AbstractFigure.FigureType.Rhombus:
                figure = new GameObject(type.ToString()).AddComponent<Rhombus>();
                break;
            case AbstractFigure.FigureType.Trapeze:
                figure = new GameObject(type.ToString()).AddComponent<Trapeze>();
                break;
            case AbstractFigure.FigureType.Herringbone:
                figure = new GameObject(type.ToString()).AddComponent<Herringbone>();
                break;
            case AbstractFigure.FigureType.BigTriangle:
                figure = new GameObject(type.ToString()).AddComponent<BigTriangle>();
                break;
            case AbstractFigure.FigureType.Pacman:
                figure = new GameObject(type.ToString()).AddComponent<Pacman>();
                break;
            case AbstractFigure.FigureType.Hexagon:
                figure = new GameObject(type.ToString()).AddComponent<Hexagon>();
                break;
        }
        // Anti types were folded to their base types above, so every type has a case.
        figure.transform.parent = transform;
        figure.OnDrop += Gameplay.Instance.CurLevel.Field.OnFigureDropped;
        figure.OnPanChange += Gameplay.Instance.CurLevel.Field.OnFigurePanChanged;
        // Type gets the folded value, so an Anti type is stored as its base type.
        figure.Type = type;
        figure.Direction = direction;
        // Only Figure subclasses take the color.
        if (figure is Figure)
            (figure as Figure).FigureColor = randomColor;
        figure.Load();
        figure.ReturnToStack();
        figure.IsMoveLocked = _isMoveLocked;
        figure.IsRotateLocked = _isRotateLocked;
        return figure;
    }

    /// <summary>
    /// Queued figures go out in read order before any random one; they already carry type,
    /// direction and color from EnqueueFigure, so only parenting, event wiring, loading and locks
    /// are applied here.
    /// </summary>
    protected AbstractFigure CreateRandomAbstractFigure()
    {
        if (_predefFigures != null && _predefFigures.Count > 0)
        {
            AbstractFigure presetFigure = _predefFigures.Dequeue();
            presetFigure.transform.parent = transform;
            presetFigure.OnDrop += Gameplay.Instance.CurLevel.Field.OnFigureDropped;
            presetFigure.OnPanChange += Gameplay.Instance.CurLevel.Field.OnFigurePanChanged;
            presetFigure.Load();
            presetFigure.ReturnToStack();
            presetFigure.IsMoveLocked = _isMoveLocked;
            presetFigure.IsRotateLocked = _isRotateLocked;
            return presetFigure;
        }
        AbstractFigure.FigureType type = GetRandomType();
        // Direction is uniform over all FigureDirection values, since the upper bound of Next is
        // exclusive.
        FigureDirection dir = (FigureDirection) _figureDirections.GetValue(Help.Random.Next(0, _figureDirections.Length));
        FigureColor color = GetRandomColor();
        return CreateAbstractFigure(type, dir, color);
    }

    /// <summary>
    /// Takes the same random path as CreateRandomAbstractFigure but never reads the predefined
    /// queue.
    /// </summary>
    protected AbstractFigure CreateRandomFigure()
    {
        AbstractFigure.FigureType type = GetRandomType();
        FigureDirection dir = (FigureDirection) _figureDirections.GetValue(Help.Random.Next(0, _figureDirections.Length));
        FigureColor color = GetRandomColor();
        return CreateAbstractFigure(type, dir, color);
    }

    /// <summary>
    /// Writes the layout that Load(XmlReader) reads, naming color and figure values after enum
    /// values; the figures now on the panel become the PredefinedStack, so a reload shows them
    /// first.
    /// </summary>
    public void Save(XmlWriter writer)
    {
        writer.WriteStartElement("FigureStack");
        writer.WriteElementString("Count", Count.ToString());
        writer.WriteStartElement("Colors");
        for (int i = 0; i < ColorChanses.Length; i++)
        {
            writer.WriteElementString(_figureColors.GetValue(i).ToString(), ColorChanses[i].ToString());
        }
        writer.WriteEndElement();
        writer.WriteStartElement("Figures");
        for (int i = 0; i < FigureChanses.Length; i++)
        {
            writer.WriteElementString(_figuresTypes.GetValue(i).ToString(), FigureChanses[i].ToString());
        }
        writer.WriteEndElement();
        writer.WriteStartElement("PredefinedStack");
        for (int i = 0; i < _figures.Count; i++)
        {
            _figures[i].Save(writer);
        }
        writer.WriteEndElement();
        writer.WriteEndElement();
    }

    /// <summary>
    /// Returns the figure's position in the current level's local space, or Vector3.zero for an
    /// index out of range.
    /// </summary>
    public Vector3 GetFigurePosition(int i)
    {
        if (i < 0 || i >= _figures.Count)
            return Vector3.zero;
        return Gameplay.Instance.CurLevel.transform.InverseTransformPoint(_figures[i].transform.position);
    }

    /// <summary>
    /// Has no range check, so an invalid index throws.
    /// </summary>
    public AbstractFigure GetFigure(int i)
    {
        return _figures[i];
    }

    /// <summary>
    /// Stores the flag for figures made later and applies it to every current one.
    /// </summary>
    public void LockFiguresRotate(bool val)
    {
        _isRotateLocked = val;
        foreach (AbstractFigure fig in _figures)
            fig.IsRotateLocked = val;
    }

    /// <summary>
    /// Changes only one current figure, not the stored flag, so new figures are not affected; an
    /// out-of-range index is ignored.
    /// </summary>
    public void LockFiguresRotate(bool val, int index)
    {
        if (index < 0 || index >= _figures.Count) return;
        _figures[index].IsRotateLocked = val;
    }

    /// <summary>
    /// Stores the flag for figures made later and applies it to every current one.
    /// </summary>
    public void LockFiguresMove(bool val)
    {
        _isMoveLocked = val;
        foreach (AbstractFigure fig in _figures)
            fig.IsMoveLocked = val;
    }

    /// <summary>
    /// Changes only one current figure; an out-of-range index is ignored.
    /// </summary>
    public void LockFiguresMove(bool val, int index)
    {
        if (index < 0 || index >= _figures.Count) return;
        _figures[index].IsMoveLocked = val;
    }

    public void LockSkipButton(bool val)
    {
        _isSkipLocked = val;
    }

    /// <summary>
    /// Starts a new queue, dropping any earlier one, and enqueues one figure per Figure element
    /// from its integer type, color and direction attributes until the PredefinedStack end tag.
    /// </summary>
    public void ReadPredefinedStack(XmlReader reader)
    {
        _predefFigures = new Queue<AbstractFigure>();
        while(!((reader.NodeType == XmlNodeType.EndElement) && (reader.Name == "PredefinedStack")))
        {
            reader.Read();
            if (reader.NodeType == XmlNodeType.Element && reader.Name == "Figure")
            {
                AbstractFigure.FigureType type = (AbstractFigure.FigureType)int.Parse(reader.GetAttribute("type"));
                int color = 0;
                int dir = 0;
                color = int.Parse(reader.GetAttribute("color"));
                dir = int.Parse(reader.GetAttribute("direction"));
                EnqueueFigure(type, (FigureColor)color, (FigureDirection)dir);
            }
        }
    }

    /// <summary>
    /// Creates the figure object now, but parenting, event wiring and loading wait until
    /// CreateRandomAbstractFigure dequeues it.
    /// </summary>
    public void EnqueueFigure(AbstractFigure.FigureType type, FigureColor color, FigureDirection direction)
    {
        AbstractFigure figure = null;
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
        if (figure is Figure)
            (figure as Figure).FigureColor = color;
        figure.Direction = direction;
        figure.Type = type;
        _predefFigures.Enqueue(figure);
    }

    /// <summary>
    /// Stops any running tape tween before fading to the theme color over Help.ThemeTransitionTime.
    /// </summary>
    public void ChangeTheme()
    {
        _tape.StopAllActions();
        _tape.RunAction(new ActionColorTo(GetThemeTapeColor(), Help.ThemeTransitionTime));
    }

    /// <summary>
    /// The dark theme uses a fixed dark color; any other setting gives white.
    /// </summary>
    public static Color GetThemeTapeColor()
    {
        if (GameData.Instance.IsDarkTheme)
            return new Color(0.086f, 0.137f, 0.203f);
        else
            return Color.white;
    }

    /// <summary>
    /// Only Figure instances get the icon switch; other figures are skipped.
    /// </summary>
    public void ColorBlinedSwitched(bool clorBlindnessEnabled)
    {
        foreach (AbstractFigure figure in _figures.Where(_figure => _figure is Figure))
        {
            ((Figure) figure).SwitchBlindIcons(clorBlindnessEnabled);
        }
    }
}
