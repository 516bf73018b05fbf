/*
 * Builds a button on a tk2d sliced sprite, whose borders stay fixed while the middle stretches to
 * any size. LoadSprite creates the sliced sprite centred on the object. Size resizes both the
 * sprite and the collider once the sprite exists. Color loads the button on first use and copies
 * its alpha onto the label.
 */
using UnityEngine;

[AddComponentMenu("K HUD/KResizableButton")]
public class KSlicedButton : KSpriteButton
{
    public float BorderBottom
    {
        // The border properties cast _sprite to tk2dSlicedSprite, so they are usable only after
        // LoadSprite has run.
        get { return (_sprite as tk2dSlicedSprite).borderBottom; }
        set { (_sprite as tk2dSlicedSprite).borderBottom = value; }
    }

    public float BorderTop
    {
        get { return (_sprite as tk2dSlicedSprite).borderTop; }
        set { (_sprite as tk2dSlicedSprite).borderTop = value; }
    }

    public float BorderLeft
    {
        get { return (_sprite as tk2dSlicedSprite).borderLeft; }
        set { (_sprite as tk2dSlicedSprite).borderLeft = value; }
    }

    public float BorderRight
    {
        get { return (_sprite as tk2dSlicedSprite).borderRight; }
        set { (_sprite as tk2dSlicedSprite).borderRight = value; }
    }

    protected override void LoadSprite()
    {
        _data = Resources.Load(CollectionPath, typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
        _sprite = gameObject.AddComponent<tk2dSlicedSprite>();
        _sprite.SetSprite(_data, NormalSpritePath);
        // The sorting order and the _size stored before loading are applied to the new sprite.
        _sprite.SortingOrder = SortingOrder;
        (_sprite as tk2dSlicedSprite).anchor = tk2dBaseSprite.Anchor.MiddleCenter;
        (_sprite as tk2dSlicedSprite).dimensions = _size;
        
    }

    public void Load(Vector2 size, Color color)
    {
        NormalColor = color;
        // Size is assigned after base.Load because the Size setter only resizes the sprite and
        // collider once _sprite exists.
        base.Load();
        Size = size;
    }

    public override Vector2 Size
    {
        get { return _size; }
        set
        {
            _size = value;
            if (_sprite != null)
            {
                (_sprite as tk2dSlicedSprite).dimensions = _size;
                collider.size = _size;
            }
        }
    }

    public override Color Color
    {
        get
        {
            if (!_isLoaded) Load();
            return _sprite.color;
        }
        set
        {
            if (!_isLoaded) Load();
            _sprite.color = value;
            // Only the alpha goes to the label, so KButton.State's disabled transparency fades the
            // text while keeping its colour.
            if (Label != null)
            {
                Label.Color = new Color(Label.Color.r, Label.Color.g, Label.Color.b, value.a);
            }
        }
    }
}
