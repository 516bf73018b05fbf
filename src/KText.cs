using UnityEngine;

/// <summary>
/// Text label drawn by a TextLabel on the same object. Settings made before Load are kept and
/// handed to the label when Load creates it; settings made after Load go to the label at once.
/// The text is centre-anchored on the object's position unless the alignments say otherwise.
/// </summary>
[AddComponentMenu("K HUD/KText")]
public class KText : KGUI
{
    private TextLabel _label;

    private string _fontPath = string.Empty;
    private int _fontSize = 36;
    private string _text = string.Empty;
    private float _spacingX;
    private float _spacingY;
    private float _maxWidth;
    private TextLabel.HorizontalAlignment _horizontalAlignment;
    private TextLabel.VerticalAlignment _verticalAlignment;

    /// <summary>
    /// Resources path of the font, e.g. "Fonts/Nunito-Regular".
    /// </summary>
    public string FontPath
    {
        get { return _fontPath; }
        set
        {
            _fontPath = value;
            if (_label != null)
            {
                _label.FontPath = value;
                _label.Layout();
            }
        }
    }

    public int FontSize
    {
        get { return _fontSize; }
        set
        {
            _fontSize = value;
            if (_label != null)
            {
                _label.FontSize = value;
                _label.Layout();
            }
        }
    }

    /// <summary>
    /// The shown text. After Load the label is laid out again straight away, so Size is right
    /// as soon as this returns.
    /// </summary>
    public string Text
    {
        get { return _text; }
        set
        {
            _text = value ?? string.Empty;
            if (_label != null)
            {
                _label.Text = _text;
                _label.Layout();
            }
        }
    }

    /// <summary>
    /// Extra space between characters; negative values tighten the text.
    /// </summary>
    public float SpacingX
    {
        get { return _spacingX; }
        set
        {
            _spacingX = value;
            if (_label != null)
            {
                _label.SpacingX = value;
                _label.Layout();
            }
        }
    }

    /// <summary>
    /// Extra space between lines.
    /// </summary>
    public float SpacingY
    {
        get { return _spacingY; }
        set
        {
            _spacingY = value;
            if (_label != null)
            {
                _label.SpacingY = value;
                _label.Layout();
            }
        }
    }

    /// <summary>
    /// Width at which lines wrap between words; 0 means no wrapping.
    /// </summary>
    public float MaxWidth
    {
        get { return _maxWidth; }
        set
        {
            _maxWidth = value;
            if (_label != null)
            {
                _label.MaxWidth = value;
                _label.Layout();
            }
        }
    }

    public TextLabel.HorizontalAlignment HorizontalAlignment
    {
        get { return _horizontalAlignment; }
        set
        {
            _horizontalAlignment = value;
            if (_label != null)
            {
                _label.HorizontalAlign = value;
                _label.Layout();
            }
        }
    }

    public TextLabel.VerticalAlignment VerticalAlignment
    {
        get { return _verticalAlignment; }
        set
        {
            _verticalAlignment = value;
            if (_label != null)
            {
                _label.VerticalAlign = value;
                _label.Layout();
            }
        }
    }

    /// <summary>
    /// The tint, alpha included; colour and opacity tweens go through it.
    /// </summary>
    public override Color Color
    {
        get { return base.Color; }
        set
        {
            base.Color = value;
            if (_label != null)
            {
                _label.Color = value;
            }
        }
    }

    public override int SortingOrder
    {
        get { return base.SortingOrder; }
        set
        {
            base.SortingOrder = value;
            if (_label != null)
            {
                _label.SortingOrder = value;
            }
        }
    }

    /// <summary>
    /// Size of the laid-out text. Before Load there is no text to measure, so the stored size
    /// (zero) is returned.
    /// </summary>
    public override Vector2 Size
    {
        get { return _label != null ? _label.Size : base.Size; }
        set { base.Size = value; }
    }

    /// <summary>
    /// Creates the label on this object and hands it every setting made so far. A second call
    /// only lays the text out again.
    /// </summary>
    public override void Load()
    {
        if (_label == null)
        {
            _label = gameObject.AddComponent<TextLabel>();
            _label.FontPath = _fontPath;
            _label.FontSize = _fontSize;
            _label.Text = _text;
            _label.Color = Color;
            _label.SpacingX = _spacingX;
            _label.SpacingY = _spacingY;
            _label.MaxWidth = _maxWidth;
            _label.HorizontalAlign = _horizontalAlignment;
            _label.VerticalAlign = _verticalAlignment;
            _label.SortingOrder = SortingOrder;
        }
        _label.Layout();
        base.Load();
    }

    /// <summary>
    /// Lays the text out at once, so Size reflects the latest text before the caller re-centres
    /// the label.
    /// </summary>
    public void UpdateNow()
    {
        if (_label != null)
        {
            _label.Layout();
        }
    }
}
