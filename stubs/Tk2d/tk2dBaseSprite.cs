// Stand-in for 2D Toolkit's tk2dBaseSprite: a sprite from an atlas, drawn centred on its object
// (MiddleCenter anchor), with a tint and a sorting order. `show` describes it.
using UnityEngine;
using UnityEngine.Hosting;

public abstract class tk2dBaseSprite : MonoBehaviour, IDescribed
{
    /// <summary>
    /// Pivot of the sprite; every sprite here is centred.
    /// </summary>
    public enum Anchor
    {
        MiddleCenter
    }

    public Color color = Color.white;
    public int SortingOrder;

    /// <summary>
    /// The sprite shown, or null before a sprite was set.
    /// </summary>
    public tk2dSpriteDefinition CurrentSprite { get; private set; }

    /// <summary>
    /// Selects a sprite by name; an unknown name is logged and leaves the sprite as it was.
    /// </summary>
    public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
    {
        var sprite = newCollection == null ? null : newCollection.Sprites.Find(s => s.name == spriteName);
        if (sprite == null)
        {
            Debug.LogError("tk2d: no sprite \"" + spriteName + "\" in " + (newCollection == null ? "a missing collection" : newCollection.name));
            return false;
        }
        CurrentSprite = sprite;
        return true;
    }

    /// <summary>
    /// Selects a sprite by its index in the atlas list; a bad index is logged.
    /// </summary>
    public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
    {
        if (newCollection == null || newSpriteId < 0 || newSpriteId >= newCollection.Sprites.Count)
        {
            Debug.LogError("tk2d: no sprite #" + newSpriteId + " in " + (newCollection == null ? "a missing collection" : newCollection.name));
            return;
        }
        CurrentSprite = newCollection.Sprites[newSpriteId];
    }

    /// <summary>
    /// Drawn size in local units: the atlas size (a sliced sprite: its dimensions).
    /// </summary>
    protected virtual Vector2 DrawnSize
    {
        get { return CurrentSprite == null ? Vector2.zero : CurrentSprite.size; }
    }

    /// <summary>
    /// Local-space bounds, centred on the object.
    /// </summary>
    public Bounds GetBounds()
    {
        return new Bounds(Vector3.zero, new Vector3(DrawnSize.x, DrawnSize.y, 0));
    }

    /// <summary>
    /// Same as GetBounds: the atlas sprites are not trimmed.
    /// </summary>
    public Bounds GetUntrimmedBounds()
    {
        return GetBounds();
    }

    public string Describe()
    {
        return "sprite " + (CurrentSprite == null ? "none" : CurrentSprite.name) + " "
            + DescribeFormat.Size(DrawnSize.x, DrawnSize.y) + " " + DescribeFormat.Color(color);
    }
}
