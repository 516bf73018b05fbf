/*
 * Counts assembled hexagons, shows the count beside an icon and, after each move, finds and
 * removes hexagons on the field. Check looks in the field's coherence lists for six cells filling
 * a two-row, three-column block. For each one it raises the score, flies a sprite to the icon,
 * breaks up the covering figures and reports time and score to the current level. Awake must run
 * first, since it creates the icon and label that Score, Size and ChangeTheme use.
 */
using UnityEngine;
using Alpha;
using System.Collections.Generic;
using System.Linq;

internal class HexagonManager : UnityObject
{
    protected int _curCount;

    /// <summary>
    /// The setter refreshes the label at once and moves it so it stays 10 units right of the icon,
    /// because its width changes with the digit count.
    /// </summary>
    public int Score
    {
        get { return _curCount; }
        set
        {
            _curCount = value;
            _curCountLabel.Number = value;
            _curCountLabel.UpdateNow();
            _curCountLabel.Position = new Vector3(_icon.Size.x / 2f + _curCountLabel.Size.x / 2f + 10f, 3f, -1f);
        }
    }

    protected KSprite _icon;
    protected KCounterText _curCountLabel;

    public void Awake()
    {
        _icon = new GameObject("icon").AddComponent<KSprite>();
        _icon.Load("Atlases/UI Data/UI", "score_icon");
        _icon.transform.parent = transform;
        _icon.Position = Vector3.zero;
        _icon.Color = Palette.MainColor;


        _curCountLabel = new GameObject(" _curCount").AddComponent<KCounterText>();
        _curCountLabel.FontPath = "Fonts/Nunito-Bold";
        _curCountLabel.FontSize = 40;
        _curCountLabel.Color = Help.GetThemeTextColor();
        _curCountLabel.Number = _curCount;
        _curCountLabel.Load();
        _curCountLabel.transform.parent = _icon.transform;
        _curCountLabel.Position = new Vector3(_icon.Size.x / 2f + _curCountLabel.Size.x / 2f + 10f, 0f, -1f);
    }



    public void ChangeTheme()
    {
        // Stopping running actions first keeps an older color tween from finishing after this one.
        _curCountLabel.StopAllActions();
        _curCountLabel.RunAction(new ActionColorTo(Help.GetThemeTextColor(), Help.ThemeTransitionTime));
    }


    public void Check()
    {
        int row, col;

        List<List<Cell>> lists = Gameplay.Instance.CurLevel.Field.CoherenceLists;
        var appropriateLists = new List<List<Cell>>();
        foreach (var coherencedCells in lists)
        {
            if (!(coherencedCells[0].Content is Figure))
                Debug.Log("Ahtung!!! " + coherencedCells[0].Content);
            // Only lists of six or more cells whose first cell holds a Figure are searched.
            if (coherencedCells.Count < 6 || !(coherencedCells[0].Content is Figure)) continue;
            appropriateLists.Clear();
            foreach (Cell cell in coherencedCells)
            {
                // Each upward cell is tried as the corner of a block of rows row to row+1 and
                // columns col to col+2. For row 2, col 4 that is rows 2–3 and columns 4–6, and six
                // matching cells from this list make a hexagon.
                if (cell.Orientation == CellOrientation.Down)
                    continue;
                if (appropriateLists.Any(l => l.Contains(cell))) continue;
                row = cell.Row;
                col = cell.Col;
                var hexagon = coherencedCells.FindAll(x =>
                        (x.Row == row && (x.Col == col || x.Col == col + 1 || x.Col == col + 2)) ||
                        (x.Row == row + 1 && (x.Col == col || x.Col == col + 1 || x.Col == col + 2)));
                if (hexagon.Count == 6)
                {
                    // A block sharing any cell with a hexagon already kept for this list is
                    // dropped, so kept hexagons never overlap.
                    bool found = false;
                    foreach (var h in appropriateLists)
                    {
                        if (h.Intersect(hexagon).Count() == 0) continue;
                        found = true;
                        break;
                    }
                    if (!found) appropriateLists.Add(hexagon);
                }
            }
            foreach (var appropriateList in appropriateLists)
            {
                // Each hexagon adds one point, animates, splits its figures and buys the
                // per-hexagon seconds. The motivation refresh comes last so it reads the new
                // score.
                Score = ++_curCount;
                HexAnimation(appropriateList);
                SplitUpFigures(appropriateList);
                Gameplay.Instance.CurLevel.OnTimeBought(Help.SECONDS_PER_HEX);
                Gameplay.Instance.CurLevel.OnScoreChanged();
            }

        }
    }

    /// <summary>
    /// The sprite takes the first cell's figure color and, over 0.8 seconds, shrinks to a quarter
    /// while easing to the score icon, then destroys itself. The icon bounce waits the same 0.8
    /// seconds so it plays on arrival.
    /// </summary>
    private void HexAnimation(List<Cell> hexagon)
    {
        if (hexagon.Count == 0 || !(hexagon[0].Content is Figure)) return;
        const string spriteName = "hexagon";
        var hexIcon = new GameObject("hexIcon").AddComponent<KSprite>();
        hexIcon.Load("Atlases/UI Data/UI", spriteName);
        hexIcon.Color = Help.GetColor((hexagon[0].Content as Figure).FigureColor);
        hexIcon.transform.position = hexagon[0].Content.transform.position + new Vector3(0f, 0f, -10f);
        const float time = 0.8f;
        hexIcon.RunAction(new ActionSequence(
            new ActionUnion(
                new ActionScaleTo(0.25f, 0.25f, time),
                new ActionEaseBackOut(
                    new ActionPositionTo(_icon.transform.position + new Vector3(0f, 0f, -10f), time)
                )
            ),
            new ActionDestroy(hexIcon.gameObject)
        ));
        SoundManager.Instance.PlaySfx(Audio.HexAssembled);
        _icon.StopAllActions();
        _icon.RunAction(new ActionSequence(
            new ActionDelay(time),
            Help.BounceAction()
         ));
    }
    protected virtual void SplitUpFigures(List<Cell> hexagon)
    {
        foreach (Cell cell in hexagon)
        {
            if (cell != null && cell.Content != null)
            {
                var figure = cell.Content as Figure;
                if (figure)
                {
                    CheckFigure(hexagon, figure);
                }
            }
        }
    }

    protected virtual void CheckFigure(List<Cell> hexagon, Figure figure)
    {
        // The figure's cells outside the hexagon decide the outcome. A three-cell figure with two
        // cells inside is split around its one open cell, while a figure lying wholly inside has
        // all its cells cleared and then crumbles.
        List<Cell> openCells = new List<Cell>(figure.Cells);
        foreach (Cell cell in figure.Cells)
        {
            if (hexagon.Contains(cell))
            {
                openCells.Remove(cell);
            }
        }
        if (openCells.Count != 0)
        {
            figure.Split(openCells, true, false);
        }
        else
        {
            foreach (Cell c in figure.Cells)
                c.ClearContent();
            figure.Crumble();
        }
    }

    public static KSprite GetIcon()
    {
        var icon = new GameObject("icon").AddComponent<KSprite>();
        const string spriteName = "target_hexagon";
        icon.Load("Atlases/UI Data/UI", spriteName);
        return icon;
    }

    public override Vector2 Size
    {
        // Level positions this widget using this sum of icon and label sizes.
        get { return _icon.Size + _curCountLabel.Size; }
        set { base.Size = value; }
    }
}
