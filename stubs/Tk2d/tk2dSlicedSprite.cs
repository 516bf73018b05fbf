// Stand-in for 2D Toolkit's tk2dSlicedSprite: a nine-sliced atlas sprite stretched to `dimensions`,
// with borders kept as set.
using UnityEngine;

public class tk2dSlicedSprite : tk2dBaseSprite
{
    private Vector2? _dimensions;

    public float borderLeft;
    public float borderBottom;
    public float borderRight;
    public float borderTop;
    public bool BorderOnly;
    public Anchor anchor = Anchor.MiddleCenter;

    /// <summary>
    /// Size in world units; it is the atlas size of the sprite until set.
    /// </summary>
    public Vector2 dimensions
    {
        get { return _dimensions ?? base.DrawnSize; }
        set { _dimensions = value; }
    }

    public void SetBorder(float left, float bottom, float right, float top)
    {
        borderLeft = left;
        borderBottom = bottom;
        borderRight = right;
        borderTop = top;
    }

    protected override Vector2 DrawnSize
    {
        get { return dimensions; }
    }
}
