/*
 * Gives a touchable button with an optional text label and three states. Load creates the label,
 * adds the press, release and tap gestures and a collider, then marks the object loaded. A press
 * moves the button to Pressed, a release returns it to Normal with a click sound, and a tap raises
 * OnPressed. A Disabled button ignores all three and at most plays InactiveClickSfx. Sorting
 * order, layer, text and state are stored, and each is pushed to the label once it exists.
 */
using System;
using UnityEngine;
using TouchScript.Gestures;
using Alpha;

public class KButton : KGUI
{

    private KText _label;
    [HideInInspector] protected BoxCollider2D collider;
    private PressGesture _pressGesture;
    private ReleaseGesture _releaseGesture;
    private TapGesture _tapGesture;

    /// <summary>
    /// A shared sound that every button uses on release when its own ClickSfx is unset.
    /// </summary>
    public static AudioClip ClickDefaultSfx = null;
    public AudioClip ClickSfx;
    public AudioClip InactiveClickSfx;

    /// <summary>
    /// States are compared by reference, so only the static instances of States and its subclasses
    /// match.
    /// </summary>
    protected States _state = States.Normal;

    public string FontPath = string.Empty;
    public int FontSize = 36;

    public TextLabel.HorizontalAlignment TextHorizontalAnchor;
    public TextLabel.VerticalAlignment TextVerticalAnchor;
	public float TextOffsetY;
    public float TextOffsetX;

    private string _text = string.Empty;
    public Color TextColor = new Color(1, 1, 1);

    /// <summary>
    /// The alpha a Disabled button and its label get: 0.6 draws them at 60% opacity.
    /// </summary>
    public float TransparencyFactor = 0.6f;

    public class States
    {
        /// <summary>
        /// The constructor is protected, so subclasses can add states beyond the three static ones.
        /// </summary>
        protected States(string value)
        {
            Value = value;
        }

        public override string ToString()
        {
            return Value;
        }

        public string Value { get; private set; }

        public static readonly States Normal = new States("Normal");
        public static readonly States Pressed = new States("Pressed");
        public static readonly States Disabled = new States("Disabled");
    }

    public event EventHandler OnPressed;


    public override int SortingOrder
    {
        get { return base.SortingOrder; }
        set
        {
            base.SortingOrder = value;
            if (Label != null)
            {
                Label.SortingOrder = value; 
            }
        }
    }

    public override int Layer
    {
        get { return base.Layer; }
        set
        {
            base.Layer = value;
            if (Label != null)
            {
                Label.Layer = value;
            }
        }
    }

    public virtual States State
    {
        get { return _state; }
        // Only alpha changes here: the label keeps its RGB, and the button colour is reset to
        // white with the new alpha.
        set
        {
            _state = value;
            if (_state == States.Disabled)
            {
                Color = new Color(1, 1, 1, TransparencyFactor);
                if (Label != null)
                {
                    Label.Color = new Color(Label.Color.r, Label.Color.g, Label.Color.b, TransparencyFactor);
                }
            }
            else
            {
                Color = new Color(1, 1, 1, 1);
                if (Label != null)
                {
                    Label.Color = new Color(Label.Color.r, Label.Color.g, Label.Color.b, 1);
                }
            }
        }
    }

    public virtual string Text
    {
        // Before Load creates a label, the cached value is returned. Load then copies that cached
        // value into the new label.
        get { return (Label == null) ? _text : Label.Text; }
        set
        {
            _text = value;
            if (Label != null)
            {
                Label.Text = value;
            }
        }
    }

    public KText Label
    {
        get { return _label; }
        protected set { _label = value; }
    }

    public override void Load()
    {
        // A button with an empty FontPath never gets a label, and every label update below is then
        // skipped.
        if (FontPath != string.Empty)
        {
            _label = new GameObject("Label").AddComponent<KText>();
            // Layer and sorting order are copied at creation, so values set before Load still
            // reach the label.
            _label.Layer = Layer;
            _label.transform.parent = gameObject.transform;
            _label.SortingOrder = SortingOrder;
             _label.transform.localPosition = new Vector3(TextOffsetX, TextOffsetY, -0.02f);
            _label.FontPath = FontPath;
            _label.FontSize = FontSize;
            _label.Text = _text;
            _label.Color = TextColor;
            _label.HorizontalAlignment = TextHorizontalAnchor;
            _label.VerticalAlignment = TextVerticalAnchor;
            _label.Load();
        }

        _pressGesture = gameObject.AddComponent<PressGesture>();
        _releaseGesture = gameObject.AddComponent<ReleaseGesture>();
        _tapGesture = gameObject.AddComponent<TapGesture>();
        collider = gameObject.AddComponent<BoxCollider2D>();
       
        // Each axis of the collider is widened to at least Help.TouchAreaMinSize, so small buttons
        // stay easy to hit.
        collider.size = Vector3.Max(collider.size, Help.TouchAreaMinSize);
        _pressGesture.StateChanged += (object sender, GestureStateChangeEventArgs args) =>
        {
            if (args.State == Gesture.GestureState.Ended)
            {
                // On a Disabled button, OnInactivePress and the sound both run only when
                // InactiveClickSfx is assigned.
                if (State != States.Disabled) OnPress();
                else if (InactiveClickSfx != null)
                {
                    OnInactivePress();
                    SoundManager.Instance.PlaySfx(InactiveClickSfx, false);
                }
            }
        };

        _releaseGesture.StateChanged += (object sender, GestureStateChangeEventArgs args) =>
        {
            if (args.State == Gesture.GestureState.Ended)
            {
                if (State != States.Disabled) OnUnpress();
            }
        };

        // OnPressed is raised from the tap gesture, not from press or release. If there are no
        // subscribers, the tap does nothing.
        _tapGesture.StateChanged += (object sender, GestureStateChangeEventArgs args) =>
        {
            if (args.State == Gesture.GestureState.Ended)
            {
                if (OnPressed != null && State != States.Disabled) InvokePress();
            }
        };
        
        base.Load();
    }

    public virtual void InvokePress()
    {
        if (OnPressed != null)
        {
            OnPressed(this, EventArgs.Empty);
        }
    }

    protected virtual void OnPress()
    {
        State = States.Pressed;
    }

    protected virtual void OnInactivePress()
    {
    }

    /// <summary>
    /// The click sound plays on release rather than on press, and ClickDefaultSfx is used when
    /// ClickSfx is null.
    /// </summary>
    protected virtual void OnUnpress()
    {
        State = States.Normal;
        SoundManager.Instance.PlaySfx(ClickSfx != null ? ClickSfx : ClickDefaultSfx, false);

    }
}
