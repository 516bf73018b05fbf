/*
 * Wraps a tk2d sprite loaded by collection path and sprite name or id. The Load overloads create
 * the sprite and apply the sorting order, layer and colour stored before loading, then optionally
 * add a collider. They then set the loaded flag, after which property setters go straight to the
 * sprite. Before loading, those setters only store values.
 */
using UnityEngine;

[AddComponentMenu("K HUD/KSprite")]
public class KSprite : KGUI
{
    [SerializeField]
    private string _spriteName;

    public string CollectionPath;
    
    [SerializeField]
    private tk2dSprite _sprite;

    public bool MakeBoxCollider = false;
    public bool CalculateNormals = false;

    public string SpriteName
    {
        get { return _spriteName; }
        set
        {
            _spriteName = value;
            // A name change after loading reloads the collection and swaps the displayed sprite.
            // Before loading, only the name is kept for Load to use.
            if (_isLoaded && Sprite != null)
            {
                var data = Resources.Load(CollectionPath, typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
                Sprite.SetSprite(data, _spriteName);
            }
        }
    }

    public override int SortingOrder
    {
        get
        {
            return base.SortingOrder;
        }
        set
        {
            base.SortingOrder = value;
            // Before Load, only the stored value changes, and Load applies it to the new sprite.
            if (_isLoaded)
            {
                Sprite.SortingOrder = value;
            }
        }
    }

    public override int Layer
    {
        get { return base.Layer; }
        set
        {
            base.Layer = value;
            if (_isLoaded)
                Sprite.gameObject.layer = value;
        }
    }

    public virtual tk2dBaseSprite Sprite
    {
        get
        {
            // Load() does nothing in this class. So before a parameterized Load runs, this returns
            // the serialized _sprite field as it stands.
            if (!_isLoaded) Load();
            return _sprite;
        }
    }

    public void ReloadSprite()
    {
        var data = Resources.Load(CollectionPath, typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
        Sprite.SetSprite(data, SpriteName);
    }

    public override void Load()
    {
    }

    public virtual void Load(string collection, string sprite)
    {
        CollectionPath = collection;
        SpriteName = sprite;

        var data = Resources.Load(CollectionPath, typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
        _sprite = gameObject.AddComponent<tk2dSprite>();
        _sprite.SetSprite(data, SpriteName);
        _sprite.SortingOrder = SortingOrder;
        _sprite.gameObject.layer = Layer;
        _sprite.color = Color;
        if (CalculateNormals)
        {
            Mesh mesh = gameObject.GetComponent<MeshFilter>().mesh;
            mesh.RecalculateNormals();
        }
        if (MakeBoxCollider)
        {
            gameObject.AddComponent<BoxCollider2D>();
        }
        base.Load();
    }

    public virtual void Load(string collection, int spriteId)
    {
        CollectionPath = collection;

        var data = Resources.Load(CollectionPath, typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;

        _sprite = gameObject.AddComponent<tk2dSprite>();
        _sprite.SetSprite(data, spriteId);
        _sprite.SortingOrder = SortingOrder;
        _sprite.gameObject.layer = Layer;
        _sprite.color = Color;
        if (CalculateNormals)
        {
            Mesh mesh = gameObject.GetComponent<MeshFilter>().mesh;
            mesh.RecalculateNormals();
        }
        if (MakeBoxCollider)
        {
            gameObject.AddComponent<BoxCollider2D>();
        }
        base.Load();

        // The loaded flag is set by now, so this setter also reloads the collection and sets the
        // sprite again by that name.
        SpriteName = _sprite.CurrentSprite.name;
    }

    public override Vector2 Size
    {
        get
        {
            // Returns the full bounds size of the current sprite. Setting the size throws;
            // KSlicedSprite is the resizable variant.
            return Sprite.GetBounds().size;
        }

        set
        {
            throw new System.NotImplementedException("You can not set a KSprite size!");
        }
    }


    public override Color Color
    {
        get
        {
            return base.Color;
        }
        set
        {
            base.Color = value;
            if (_isLoaded)
            {
                Sprite.color = value;
            }
        }
    }

    public Bounds GetBounds()
    {
        return Sprite.GetBounds();
    }

    public Bounds GetUntrimmedBounds()
    {
        return Sprite.GetUntrimmedBounds();
    }
}
