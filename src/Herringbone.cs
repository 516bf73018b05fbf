/*
 * Herringbone piece: it sets its type and sprite name and builds a HexagonalShape for that type.
 */
using System;
using UnityEngine;

public class Herringbone : Figure
{
    protected override void Awake()
    {
        base.Awake();

        Type = FigureType.Herringbone;
        _spriteName = "herringbone";
        _shape = new HexagonalShape(Type);
    }
}
