/*
 * Builds a sliced rectangle button with an icon sprite from another atlas drawn on top. Load sets
 * the UI atlas "Rect" background, loads the button, sets its size, then creates the icon as a
 * child of the button sprite.
 */
using UnityEngine;

public class KSlicedIconButton : KSlicedButton
{
    protected tk2dSprite _icon;
    
    public tk2dSprite Icon
    {
        get { return _icon; }
    }
    
    public void Load(Vector2 size, Color color, string atlas, string spriteName)
    {
        CollectionPath = "Atlases/UI Data/UI";
        NormalSpritePath = "Rect";
        NormalColor = color;
        // Giving NormalColor and DisabledColor the same value keeps the background colour
        // unchanged when the button is disabled.
        DisabledColor = color;
        base.Load();
        Size = size;

        var data = Resources.Load<tk2dSpriteCollectionData>(atlas);
        _icon = new GameObject("icon").AddComponent<tk2dSprite>();
        _icon.SetSprite(data, spriteName);
        _icon.transform.parent = _sprite.transform;
        // The icon is centred on the button, and a z of -0.1 puts it in front.
        _icon.transform.localPosition = new Vector3(0, 0, -0.1f);
    }

    public override Color Color
    {
        get { return base.Color; }
        set { base.Color = value; }
    }

    public override int Layer
    {
        get { return base.Layer; }
        set
        {
            // _icon only exists after Load, so Layer may only be set once Load has run.
            _icon.gameObject.layer = value;
            base.Layer = value;
        }
    }
}
