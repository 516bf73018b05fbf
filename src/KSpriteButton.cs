using UnityEngine;

/// <summary>
/// Button drawn by a tk2d sprite from an atlas. Set CollectionPath and NormalSpritePath, then call
/// Load; the sprite tint follows the state (NormalColor, or DisabledColor while disabled).
/// </summary>
[AddComponentMenu("K HUD/KSpriteButton")]
public class KSpriteButton : KButton
{
    private string _normalSpritePath = "Rect";

    /// <summary>
    /// Resources path of the atlas. Defaults to the UI atlas, so a KSlicedButton loaded with only
    /// a size and a colour draws the plain "Rect" sprite.
    /// </summary>
    public string CollectionPath = "Atlases/UI Data/UI";

    /// <summary>
    /// Tint in the normal and pressed states; Load applies it.
    /// </summary>
    public Color NormalColor = Color.white;

    /// <summary>
    /// Tint in the disabled state. The default is KButton's disabled look: white at 0.6 alpha.
    /// </summary>
    public Color DisabledColor = new Color(1, 1, 1, 0.6f);

    protected tk2dSpriteCollectionData _data;
    protected tk2dBaseSprite _sprite;

    /// <summary>
    /// Name of the sprite in the atlas ("Rect", the plain rectangle, by default). Before Load the
    /// name is only stored; after Load it swaps the sprite straight away.
    /// </summary>
    public string NormalSpritePath
    {
        get { return _normalSpritePath; }
        set
        {
            _normalSpritePath = value;
            if (_sprite != null)
            {
                _sprite.SetSprite(_data, _normalSpritePath);
            }
        }
    }

    public override int SortingOrder
    {
        get { return base.SortingOrder; }
        set
        {
            base.SortingOrder = value;
            if (_sprite != null)
            {
                _sprite.SortingOrder = value;
            }
        }
    }

    /// <summary>
    /// Replaces KButton's white tints with NormalColor and DisabledColor, so a coloured button
    /// keeps its colour when pressed. The label keeps its RGB and takes the state colour's alpha.
    /// </summary>
    public override States State
    {
        get { return _state; }
        set
        {
            _state = value;
            Color stateColor = (_state == States.Disabled) ? DisabledColor : NormalColor;
            Color = stateColor;
            if (Label != null)
            {
                Label.Color = new Color(Label.Color.r, Label.Color.g, Label.Color.b, stateColor.a);
            }
        }
    }

    /// <summary>
    /// Size of the sprite; before Load, the stored size.
    /// </summary>
    public override Vector2 Size
    {
        get { return _sprite != null ? (Vector2)_sprite.GetBounds().size : _size; }
        set { _size = value; }
    }

    /// <summary>
    /// Tint of the sprite, alpha included. Before Load it is only stored.
    /// </summary>
    public override Color Color
    {
        get { return _sprite != null ? _sprite.color : _color; }
        set
        {
            _color = value;
            if (_sprite != null)
            {
                _sprite.color = value;
            }
        }
    }

    /// <summary>
    /// Creates the sprite from CollectionPath and NormalSpritePath on this object.
    /// </summary>
    protected virtual void LoadSprite()
    {
        _data = Resources.Load(CollectionPath, typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
        _sprite = gameObject.AddComponent<tk2dSprite>();
        _sprite.SetSprite(_data, NormalSpritePath);
        _sprite.SortingOrder = SortingOrder;
    }

    /// <summary>
    /// Sprite first, then NormalColor, then KButton's label, gestures and collider. NormalColor
    /// goes to the sprite directly: a subclass's Color setter may call Load.
    /// </summary>
    public override void Load()
    {
        LoadSprite();
        _color = NormalColor;
        _sprite.color = NormalColor;
        base.Load();
        // The collider covers the whole sprite and never drops below the minimum touch size.
        collider.size = Vector3.Max(Size, Help.TouchAreaMinSize);
    }
}
