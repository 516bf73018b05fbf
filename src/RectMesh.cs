using UnityEngine;

/// <summary>
/// Solid single-colour rectangle centred on its object, built as a four-vertex mesh on a
/// MeshFilter and drawn by a MeshRenderer on the same object. Call Build once; Size and Color
/// change the mesh afterwards.
/// </summary>
public class RectMesh : MonoBehaviour
{
    private MeshFilter _filter;
    private MeshRenderer _renderer;
    private Mesh _mesh;
    private Vector2 _size;
    private Color _color = Color.white;
    private int _sortingOrder;

    /// <summary>
    /// Width and height; setting it after Build moves the corners.
    /// </summary>
    public Vector2 Size
    {
        get { return _size; }
        set
        {
            _size = value;
            if (_mesh != null)
            {
                UpdateVertices();
            }
        }
    }

    /// <summary>
    /// Colour of every vertex, alpha included; setting it after Build recolours the mesh.
    /// </summary>
    public Color Color
    {
        get { return _color; }
        set
        {
            _color = value;
            if (_mesh != null)
            {
                UpdateColors();
            }
        }
    }

    /// <summary>
    /// Render order, passed on to the MeshRenderer once it exists.
    /// </summary>
    public int SortingOrder
    {
        get { return _sortingOrder; }
        set
        {
            _sortingOrder = value;
            if (_renderer != null)
            {
                _renderer.sortingOrder = value;
            }
        }
    }

    /// <summary>
    /// Makes the mesh: corners at plus and minus half the size around the object's origin, all
    /// of one colour. The MeshFilter and MeshRenderer are added when the object has none.
    /// </summary>
    public void Build(Vector2 size, Color color)
    {
        _size = size;
        _color = color;

        _filter = gameObject.GetComponent<MeshFilter>();
        if (_filter == null)
        {
            _filter = gameObject.AddComponent<MeshFilter>();
        }
        _renderer = gameObject.GetComponent<MeshRenderer>();
        if (_renderer == null)
        {
            _renderer = gameObject.AddComponent<MeshRenderer>();
        }
        _renderer.sortingOrder = _sortingOrder;

        _mesh = new Mesh();
        UpdateVertices();
        UpdateColors();
        _filter.mesh = _mesh;
    }

    /// <summary>
    /// Corners in the order bottom-left, top-left, top-right, bottom-right.
    /// </summary>
    private void UpdateVertices()
    {
        float halfWidth = _size.x / 2f;
        float halfHeight = _size.y / 2f;
        _mesh.vertices = new Vector3[]
        {
            new Vector3(-halfWidth, -halfHeight, 0),
            new Vector3(-halfWidth, halfHeight, 0),
            new Vector3(halfWidth, halfHeight, 0),
            new Vector3(halfWidth, -halfHeight, 0)
        };
        _mesh.RecalculateNormals();
    }

    private void UpdateColors()
    {
        _mesh.colors = new Color[] { _color, _color, _color, _color };
    }
}
