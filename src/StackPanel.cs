using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Vertical stack of GUI elements. AddChild parents an element under the panel; Sort lays the
/// added elements out top to bottom, centred on the panel's origin, Offset apart. Objects parented
/// to the panel by hand are not part of the stack.
/// </summary>
public class StackPanel : KGUI
{
    /// <summary>
    /// Vertical gap between neighbouring elements; negative values overlap them. The value at
    /// Sort time counts.
    /// </summary>
    public float Offset;

    /// <summary>
    /// Depth step between sorted elements: each element is placed ZOffset further from the
    /// camera than the one above it.
    /// </summary>
    public float ZOffset;

    /// <summary>
    /// Stacked elements, top first.
    /// </summary>
    private readonly List<KGUI> _children = new List<KGUI>();

    /// <summary>
    /// Sets the panel's layer and that of every stacked element.
    /// </summary>
    public override int Layer
    {
        get { return base.Layer; }
        set
        {
            base.Layer = value;
            foreach (KGUI child in _children)
            {
                if (child != null)
                {
                    child.Layer = value;
                }
            }
        }
    }

    /// <summary>
    /// Extent of the stack: the widest element's width, and the heights of all elements plus the
    /// gaps between them.
    /// </summary>
    public override Vector2 Size
    {
        get
        {
            float width = 0;
            float height = 0;
            int count = 0;
            foreach (KGUI child in _children)
            {
                if (child == null)
                {
                    continue;
                }
                Vector2 size = child.Size;
                if (size.x > width)
                {
                    width = size.x;
                }
                height += size.y;
                count++;
            }
            if (count > 1)
            {
                height += Offset * (count - 1);
            }
            return new Vector2(width, height);
        }
        set { base.Size = value; }
    }

    /// <summary>
    /// Adds an element to the bottom of the stack: it is parented under the panel and takes the
    /// panel's layer. Its place is set by the next Sort.
    /// </summary>
    public void AddChild(KGUI child)
    {
        child.transform.parent = transform;
        child.Layer = Layer;
        _children.Add(child);
    }

    /// <summary>
    /// Places the elements top to bottom, each centred horizontally on the panel, Offset apart,
    /// the whole stack centred vertically on the panel's origin. Their local positions are
    /// overwritten, depth included.
    /// </summary>
    public void Sort()
    {
        float y = Size.y / 2f;
        float z = 0;
        foreach (KGUI child in _children)
        {
            if (child == null)
            {
                continue;
            }
            float height = child.Size.y;
            child.transform.localPosition = new Vector3(0, y - height / 2f, z);
            y -= height + Offset;
            z += ZOffset;
        }
    }
}
