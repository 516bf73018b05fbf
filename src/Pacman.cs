/*
 * Pacman piece: it sets its type and sprite, and uses a HexagonalShape.
 */
using System;
using UnityEngine;

public class Pacman : Figure
{
    protected override void Awake()
    {
        base.Awake();

        Type = FigureType.Pacman;
        _spriteName = "pacman";
        _shape = new HexagonalShape(Type);
    }
}
