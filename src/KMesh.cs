/*
 * Draws a plain coloured rectangle through a RectMesh component. It must be loaded with a size and
 * colour. The parameterless Load throws, so Load(size, color) has to run before Start, which would
 * otherwise call that throwing overload. Sorting order is kept here and forwarded to the mesh, and
 * Size and Color read and write the mesh directly.
 */
using UnityEngine;
using System;

public class KMesh : KGUI
{
    private RectMesh _mesh;
    private int _sortingOrder;

    public override int SortingOrder
    {
        get
        {
            return _sortingOrder;
        }
        set
        {
            _sortingOrder = value;
            if (_mesh != null)
            {
                _mesh.SortingOrder = value;
            }
        }
    }

    public override void Load()
    {
        throw new NotSupportedException("Loading KMesh without parameters doesn't supported!");
    }

    public void Load(Vector2 size, Color color)
    {
        _mesh = gameObject.AddComponent<RectMesh>();
        // The sorting order set before loading is applied to the newly built mesh.
        _mesh.SortingOrder = _sortingOrder;
        _mesh.Build(size, color);
        base.Load();
    }

    public override Vector2 Size
    {
        get { return _mesh.Size; }
        set { _mesh.Size = value; }
    }

    public override Color Color
    {
        get { return _mesh.Color; }
        set { _mesh.Color = value; }
    }
}
