/*
 * Big triangle piece built on BigTriangleShape. Load and GetUpperLeftCenter turn the sprite 0
 * degrees for Up, DownLeft and DownRight and 180 degrees for the other directions, the same split
 * that the shape's SetShape uses for its two layouts.
 */
using UnityEngine;

public class BigTriangle : Figure
{
    protected override void Awake()
    {
        base.Awake();

        Type = FigureType.BigTriangle;
        _spriteName = "bigTriangle";
        _shape = new BigTriangleShape();
    }

    public override void Load()
    {
        base.Load();

        var angle = Direction == FigureDirection.Up || Direction == FigureDirection.DownLeft || Direction == FigureDirection.DownRight ? 0 : 180;
        _objectSprite.Rotation = new Vector3(0, 0, angle);
    }

    /// <summary>
    /// This also sets the sprite's rotation. The result is the sprite position, plus the bounds
    /// centre flipped with the orientation, plus ((col-1)*W/2, (0.5-row)*H). Example: upright, the
    /// anchor is (0,1), which adds (0, H/2).
    /// </summary>
    public override Vector3 GetUpperLeftCenter()
    {
        int row, col;

        _shape.UpperLeftCell(out row, out col);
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


        return _objectSprite.transform.position + orientCoeff * _objectSprite.GetBounds().center + new Vector3((col - 1) * (Cell.Width / 2f), (0.5f - row) * Cell.Height, 0);
    }
}
