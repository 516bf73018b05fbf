/*
 * Two-cell rhombus piece built on RombusShape, whose upper-left point depends on how many rows the
 * current shape has.
 */
using UnityEngine;

public class Rhombus : Figure
{
    protected override void Awake()
    {
        base.Awake();

        Type = FigureType.Rhombus;
        _spriteName = "rhombus";
        _shape = new RombusShape();
    }

    public override Vector3 GetUpperLeftCenter()
    {
        Vector3 vec;
        // With two rows it is half a cell above the sprite centre; with one row it is a quarter
        // cell to the left.
        if (_shape.Rows > 1)
        {
            vec = _objectSprite.transform.position + new Vector3(0, Cell.Height / 2f, 0);
        }
        else
        {
            vec = _objectSprite.transform.position + new Vector3(-Cell.Width / 4f, 0, 0);
        }
        return vec;
    }
}
