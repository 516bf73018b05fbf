/*
 * Trapeze piece with a HexagonalShape built for its type.
 */
using System;

public class Trapeze : Figure
{
    protected override void Awake()
    {
        base.Awake();

        Type = FigureType.Trapeze;
        _spriteName = "trapeze";
        _shape = new HexagonalShape(Type);
    }
}
