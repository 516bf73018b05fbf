/*
 * One-cell piece built on SingleTriangleShape. Load and SetPosition turn the sprite 0 degrees for
 * Up, DownLeft and DownRight and 180 degrees otherwise.
 */
using UnityEngine;

public class SingleTriangle : Figure
{
    protected override void Awake()
    {
        base.Awake();

        _spriteName = "singleTriangle";
        _shape = new SingleTriangleShape();
    }

    public override Vector3 GetUpperLeftCenter()
    {
        return _objectSprite.transform.position;
    }

    public override void Load()
    {
        base.Load();

        var angle = Direction == FigureDirection.Up || Direction == FigureDirection.DownLeft || Direction == FigureDirection.DownRight ? 0 : 180;
        _objectSprite.Rotation = new Vector3(0, 0, angle);
    }

    /// <summary>
    /// Replaces the base positioning without calling it. The figure goes to the cell centre, and
    /// the sprite is moved against its bounds centre, which is flipped with the orientation, and
    /// set at depth _zPosition. Row and Col are set here directly.
    /// </summary>
    protected override void SetPosition(Cell fieldCell)
    {
        var position = fieldCell.CenterPosition;

        transform.position = position;
        int orientCoeff = 1;
        if (Direction == FigureDirection.Up || Direction == FigureDirection.DownLeft || Direction == FigureDirection.DownRight)
        {
            _objectSprite.Rotation = new Vector3(0, 0, 0);
        }
        else
        {
            orientCoeff = -1;
            _objectSprite.Rotation = new Vector3(0, 0, 180);
        }
        _objectSprite.transform.position = position - orientCoeff * _objectSprite.GetBounds().center + new Vector3(0, 0, _zPosition);

        Row = fieldCell.Row;
        Col = fieldCell.Col;
    }

    /// <summary>
    /// A single icon centred on the sprite is enough, so the grid walk done by the base method is
    /// not needed.
    /// </summary>
    public override void AddBlindSymbols()
    {
        _blindIconsList = new System.Collections.Generic.List<KSprite>();
        var icon = new GameObject("icon").AddComponent<KSprite>();
        icon.Load("Atlases/UI Data/UI", Help.GetBlindSpriteName(FigureColor));
        icon.transform.parent = _objectSprite.transform;
        icon.Position = new Vector3(0, 0, -0.1f);
        icon.Scale = new Vector3(1, 1, 1);
        icon.Rotation = new Vector3(0, 0, 0);

        _blindIconsList.Add(icon);
    }
}
