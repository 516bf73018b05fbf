/*
 * Hexagon piece with a HexagonalShape built for its type.
 */
using UnityEngine;

class Hexagon : Figure
{
    protected override void Awake()
    {
        base.Awake();

        Type = FigureType.Hexagon;
		_shape = new HexagonalShape(Type);
		_spriteName = "hexagon";
    }

}
