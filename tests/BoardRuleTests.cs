using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;
using Type = AbstractFigure.FigureType;

/// <summary>
/// The board's rules called directly in the booted game: shapes and turning, the field's index
/// from a point, the green and red of a dragged piece, the hexagon check and splitting pieces.
/// </summary>
[Collection("game")]
public class BoardRuleTests
{
    private readonly GameInProcess _game;

    public BoardRuleTests(GameInProcess game)
    {
        _game = game;
    }

    /// <summary>
    /// The shape's grid, a row at a time: u or d for a full cell by its orientation, . otherwise.
    /// </summary>
    private static string Grid(AbstractShape shape, FigureDirection direction)
    {
        shape.SetShape(direction);
        var text = new StringBuilder();
        for (int row = 0; row < shape.Rows; row++)
        {
            text.Append(row > 0 ? "/" : "");
            for (int col = 0; col < shape.Cols; col++)
            {
                text.Append(shape[row, col].Type != CellType.Full ? '.' : shape[row, col].Orientation == CellOrientation.Up ? 'u' : 'd');
            }
        }
        return text.ToString();
    }

    [Fact]
    public void ShapesTurnSixtyDegreesAStep()
    {
        var trapeze = (AbstractShape)Activator.CreateInstance(typeof(Field).Assembly.GetType("HexagonalShape"), Type.Trapeze);
        Assert.Equal("udu/...", Grid(trapeze, FigureDirection.Up));
        Assert.Equal(".du/..d", Grid(trapeze, FigureDirection.UpRight));
        Assert.Equal(".../dud", Grid(trapeze, FigureDirection.Down));
        trapeze.UpperLeftCell(out int row, out int col);
        Assert.Equal((1, 0), (row, col));
        Assert.Equal("udu/...", Grid(trapeze, FigureDirection.Up));

        var rhombus = new RombusShape();
        Assert.Equal("u/d", Grid(rhombus, FigureDirection.Up));
        Assert.Equal("ud", Grid(rhombus, FigureDirection.UpRight));
        Assert.Equal("du", Grid(rhombus, FigureDirection.DownRight));
        Assert.Equal("u/d", Grid(rhombus, FigureDirection.Down));

        Assert.Equal("d", Grid(new SingleTriangleShape(), FigureDirection.Up));
        Assert.Equal("u", Grid(new SingleTriangleShape(), FigureDirection.UpRight));
        Assert.Equal(".u./udu", Grid(new BigTriangleShape(), FigureDirection.Up));
        Assert.Equal("dud/.d.", Grid(new BigTriangleShape(), FigureDirection.Down));
        // One turn of a big triangle points it the other way.
        Assert.Equal("dud/.d.", Grid(new BigTriangleShape(), FigureDirection.UpRight));
        Assert.Equal(".u./udu", Grid(new BigTriangleShape(), FigureDirection.DownRight));

        // A tap turns the piece once however often it comes while turning; its first cell moves
        // from the top left to the top middle.
        var figure = Field.CreateFigure(Type.Trapeze, FigureColor.Blue, FigureDirection.Up);
        try
        {
            Transform sprite = figure.transform.GetChild(0);
            figure.Turn();
            figure.Turn();
            _game.Play("wait 0.3");
            Assert.Equal(FigureDirection.UpRight, figure.Direction);
            Assert.Equal(300f, sprite.rotation.eulerAngles.z, 1);
            Vector3 firstCell = figure.GetUpperLeftCenter() - sprite.position;
            Assert.Equal(0f, firstCell.x, 1);
            Assert.Equal(Cell.Height / 2, firstCell.y, 1);

            // A counter-clockwise turn steps the direction back.
            figure.Turn(false);
            _game.Play("wait 0.3");
            Assert.Equal(FigureDirection.Up, figure.Direction);
        }
        finally
        {
            UnityEngine.Object.Destroy(figure.gameObject);
            _game.Play("wait 0.1");
        }
    }

    [Fact]
    public void FieldIndexFromAPoint()
    {
        // Placed where the level puts it, away from the world's origin.
        var field = new GameObject("Field").AddComponent<Field>();
        field.transform.position = new Vector3(320, 648, -1);
        try
        {
            void AssertIndex(float x, float y, int row, int col)
            {
                Assert.True(field.GetIndex(new Vector2(x, y), out int r, out int c));
                Assert.Equal((row, col), (r, c));
            }
            AssertIndex(277, 611, 5, 5);   // centre of a downward cell
            AssertIndex(320, 611, 5, 6);   // centre of an upward cell
            AssertIndex(298, 600, 5, 6);   // inside the upward cell, by its left edge
            AssertIndex(290, 640, 5, 5);   // just across that edge
            Assert.False(field.GetIndex(new Vector2(320, 200), out _, out _));
            Assert.False(field.GetIndex(new Vector2(700, 611), out _, out _));
        }
        finally
        {
            UnityEngine.Object.Destroy(field.gameObject);
            _game.Play("wait 0.1");
        }
    }

    /// <summary>
    /// Starts level 1 from a saved session with these pieces on the board and a belt of a blue
    /// rhombus lying down-up, a red trapeze and a green rhombus.
    /// </summary>
    private Level PlayLevel(string objects)
    {
        File.WriteAllText(Path.Combine(_game.DataPath, "session.dat"),
            "<Level><MaxSeconds>60</MaxSeconds><SecondsPerHex>10</SecondsPerHex><SecondsPerSkip>-2</SecondsPerSkip>"
            + "<FigureStack><Count>3</Count><PredefinedStack><Figure type=\"1\" color=\"2\" direction=\"5\" />"
            + "<Figure type=\"2\" color=\"0\" direction=\"0\" /><Figure type=\"1\" color=\"1\" direction=\"0\" />"
            + "</PredefinedStack></FigureStack><Field RowCount=\"10\" ColCount=\"13\" Cells=\"0000000000000000011111000000"
            + "011111110000011111111100011111111111001111111111100011111111100000111111100000001111100000000000000000\">"
            + "<Objects>" + objects + "</Objects></Field></Level>");
        _game.Play("wait 1", "tap PlayButton", "wait 2");
        return Gameplay.Instance.CurLevel;
    }

    /// <summary>
    /// Quits the level through the pause and result dialogs, back to the start screen.
    /// </summary>
    private void LeaveLevel()
    {
        _game.Play("tap optionButton", "wait 1", "tap quitButton#2", "wait 1", "tap Content/quitButton", "wait 2");
    }

    [Fact]
    public void DraggedPieceLightsCellsGreenWhereItFitsRedWhereNot()
    {
        Level level = PlayLevel("<Figure type=\"2\" row=\"4\" col=\"5\" color=\"2\" direction=\"0\" />");
        try
        {
            Field field = level.Field;
            AbstractFigure piece = level.FigureStack.GetFigure(0);
            AbstractObject trapeze = field[4, 5].Content;

            Assert.True(piece.HighlightShape(5, 5));
            Assert.Equal(Palette.Permit, field[5, 5].Color);
            Assert.Equal(Palette.Permit, field[5, 6].Color);

            // Over the trapeze: both cells and the trapeze turn red, the earlier cells go back.
            Assert.False(piece.HighlightShape(4, 4));
            Assert.Equal(Palette.Deny, field[4, 4].Color);
            Assert.Equal(Palette.Deny, field[4, 5].Color);
            Assert.Equal(Palette.Deny, trapeze.Color);
            Assert.Equal(field[5, 5].GetColor(), field[5, 5].Color);

            // Cells facing the other way are not lit at all; off the board nothing fits.
            Assert.False(piece.HighlightShape(5, 6));
            Assert.Empty(piece.Cells);
            Assert.Equal(Color.white, trapeze.Color);
            Assert.False(piece.HighlightShape(9, 12));
        }
        finally
        {
            LeaveLevel();
        }
    }

    [Fact]
    public void HexagonOfOneColourScoresOnceAndEmptiesItsCells()
    {
        Level level = PlayLevel("");
        Field field = level.Field;
        void Put(Type type, FigureColor color, FigureDirection direction, int row, int col)
        {
            Field.CreateFigure(type, color, direction).Place(field, row, col);
        }
        try
        {
            // A hexagon of two colours, and six green cells in a bow tie (its block starts on a
            // downward cell): neither scores.
            Put(Type.Trapeze, FigureColor.Red, FigureDirection.Up, 2, 5);
            Put(Type.Trapeze, FigureColor.Green, FigureDirection.Down, 3, 5);
            Put(Type.Trapeze, FigureColor.Green, FigureDirection.Down, 6, 6);
            Put(Type.Trapeze, FigureColor.Green, FigureDirection.Up, 7, 6);
            Gameplay.Instance.OnStepMade();
            Assert.Equal(0, level.Score);

            // Two blue hexagons sharing (4,5) and (5,5): the first found scores, the other not.
            Put(Type.Trapeze, FigureColor.Blue, FigureDirection.Up, 4, 3);
            Put(Type.Trapeze, FigureColor.Blue, FigureDirection.Down, 5, 3);
            Put(Type.Rhombus, FigureColor.Blue, FigureDirection.UpLeft, 4, 6);
            Put(Type.Rhombus, FigureColor.Blue, FigureDirection.UpRight, 5, 6);
            Gameplay.Instance.OnStepMade();
            Assert.Equal(1, level.Score);
            Assert.Equal(70, level.MaxSeconds);
            Assert.Null(field[4, 3].Content);
            Assert.Null(field[5, 5].Content);
            Assert.IsType<Rhombus>(field[4, 7].Content);
            Assert.IsType<Rhombus>(field[5, 6].Content);
        }
        finally
        {
            LeaveLevel();
        }
    }

    [Fact]
    public void SplitPiecesBecomeTheShapesTheirCellsMake()
    {
        var field = new GameObject("Field").AddComponent<Field>();
        try
        {
            // A trapeze cut in the middle: two single triangles of its colour.
            Figure trapeze = Field.CreateFigure(Type.Trapeze, FigureColor.Blue, FigureDirection.Up);
            trapeze.Place(field, 4, 5);
            trapeze.Split(new List<Cell> { field[4, 6] }, false, true);
            Assert.Null(field[4, 6].Content);
            var left = Assert.IsType<SingleTriangle>(field[4, 5].Content);
            Assert.NotSame(left, Assert.IsType<SingleTriangle>(field[4, 7].Content));
            Assert.Equal(FigureColor.Blue, left.FigureColor);

            // A pacman without its top row: a trapeze pointing down.
            Figure pacman = Field.CreateFigure(Type.Pacman, FigureColor.Red, FigureDirection.Up);
            pacman.Place(field, 1, 5);
            pacman.Split(new List<Cell> { field[1, 5], field[1, 6] }, false, true);
            var rest = Assert.IsType<Trapeze>(field[2, 4].Content);
            Assert.Equal(FigureDirection.Down, rest.Direction);
            Assert.Same(rest, field[2, 6].Content);

            // A trapeze turned right, kept outside its first cell: an upright rhombus.
            Figure turned = Field.CreateFigure(Type.Trapeze, FigureColor.Green, FigureDirection.UpRight);
            turned.Place(field, 5, 7);
            turned.Split(new List<Cell> { field[5, 8], field[6, 8] }, true, false);
            Assert.Null(field[5, 7].Content);
            var rhombus = Assert.IsType<Rhombus>(field[5, 8].Content);
            Assert.Same(rhombus, field[6, 8].Content);
            Assert.Equal(FigureDirection.Down, rhombus.Direction);

            // A hexagon without its top left cell: one pacman, though its bottom left cells reach
            // the rest only through links to the left.
            Figure hexagon = Field.CreateFigure(Type.Hexagon, FigureColor.Yellow, FigureDirection.Up);
            hexagon.Place(field, 7, 6);
            hexagon.Split(new List<Cell> { field[7, 6] }, false, true);
            var fivePiece = Assert.IsType<Pacman>(field[8, 6].Content);
            Assert.Same(fivePiece, field[7, 7].Content);
        }
        finally
        {
            UnityEngine.Object.Destroy(field.gameObject);
            _game.Play("wait 0.1");
        }
    }
}
