using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The board jobs played through the host: Play, dragging, turning, Skip and a hexagon. Jobs 3 to 6
/// start from a saved session (the game's own format) with a known belt: a blue rhombus lying
/// down-up, a red trapeze, a green upright rhombus, then a yellow triangle.
/// </summary>
public class BoardTests
{
    private const string Cells = "0000000000000000011111000000011111110000011111111100011111111111001111111111100011111111100000111111100000001111100000000000000000";

    private static string Session(string objects)
    {
        return "<Level><MaxSeconds>60</MaxSeconds><SecondsPerHex>10</SecondsPerHex><SecondsPerSkip>-2</SecondsPerSkip>"
            + "<FigureStack><Count>3</Count><PredefinedStack>"
            + "<Figure type=\"1\" color=\"2\" direction=\"5\" /><Figure type=\"2\" color=\"0\" direction=\"0\" />"
            + "<Figure type=\"1\" color=\"1\" direction=\"0\" /><Figure type=\"0\" color=\"3\" direction=\"0\" />"
            + "</PredefinedStack></FigureStack>"
            + "<Field RowCount=\"10\" ColCount=\"13\" Cells=\"" + Cells + "\"><Objects>" + objects + "</Objects></Field></Level>";
    }

    private static string PlaySession(HostRun host, string objects, params string[] commands)
    {
        File.WriteAllText(Path.Combine(host.DataPath, "session.dat"), Session(objects));
        return host.Play(new[] { "wait 1", "tap PlayButton", "wait 2" }.Concat(commands).ToArray());
    }

    [Fact]
    public void PlaySlidesToLevelOneWithBoardBeltAndClock()
    {
        using (var host = new HostRun())
        {
            // A player past the first session gets the normal level, not the tutorial.
            var data = new DataTree();
            data.SetBoolean("IsFirstSession", false);
            using (var writer = new BinaryWriter(File.Create(Path.Combine(host.DataPath, "playersData.dat"))))
            {
                data.Serialize(writer);
            }

            string output = host.Play("wait 1", "tap PlayButton", "wait 0.2", "show", "wait 2", "show");
            string[] screens = output.Split("--- screen ---");
            Assert.Contains("Logo", screens[1]);
            Assert.Contains("Level (", screens[1]);
            Assert.DoesNotContain("stroke", screens[1]);

            string game = screens[2];
            Assert.DoesNotContain("Logo", game);
            Assert.Contains("Level (320, 648, 0)", game);
            Assert.Contains("sprite stroke", game);
            Assert.Equal(3, Regex.Matches(game, "_objectSprite").Count);
            Assert.Contains("label (386, 1069, -2) layer 0: text \"60\"", game);

            // A level giving all its chance to the Anti rhombus fills the belt with rhombi.
            File.WriteAllText(Path.Combine(host.DataPath, "session.dat"), "<Level><MaxSeconds>60</MaxSeconds><FigureStack><Count>3</Count>"
                + "<Colors><c>100</c></Colors><Figures>" + string.Concat(Enumerable.Repeat("<f>0</f>", 8)) + "<f>100</f></Figures></FigureStack>"
                + "<Field RowCount=\"10\" ColCount=\"13\" Cells=\"" + Cells + "\"></Field></Level>");
            game = host.Play("wait 1", "tap PlayButton", "wait 2", "show");
            Assert.DoesNotContain("ERROR", game);
            Assert.Equal(3, Regex.Matches(game, "  Rhombus \\(").Count);
        }
    }

    [Fact]
    public void DraggedPieceReturnsOffTheBoardAndFillsCellsWhereItFits()
    {
        using (var host = new HostRun())
        {
            string output = PlaySession(host, "",
                "drag figurePanel/Trapeze 320 1000", "wait 1", "show",
                "drag figurePanel/Trapeze 234 350", "wait 2", "show");
            string[] screens = output.Split("--- screen ---");
            Assert.Contains("Trapeze (245, 228, -11)", screens[1]);
            Assert.Contains("text \"60\"", screens[1]);

            // Cells (6,3) to (6,5) hold it, the belt closes up and takes the triangle, the clock runs.
            string placed = screens[2];
            Assert.Matches(@"\( 6 , 3 \) [^\n]*\n\s+Trapeze \(191, 537, -1\)", placed);
            Assert.Contains("Rhombus (95, 228, -11)", placed);
            Assert.Contains("Rhombus (245, 228, -11)", placed);
            Assert.Contains("SingleTriangle (395, 228, -11)", placed);
            Assert.Contains("text \"58\"", placed);
        }
    }

    [Fact]
    public void TappedRhombusTurnsAndFitsLyingOnTheLastRow()
    {
        using (var host = new HostRun())
        {
            // Upright it cannot lie on row 8; turned 60 degrees it covers (8,5) and (8,6).
            string screen = PlaySession(host, "",
                "tap figurePanel/Rhombus#2", "wait 0.5", "drag figurePanel/Rhombus#2 298.5 239", "wait 1", "show");
            Assert.Contains("Rhombus (277, 389, -1)", screen);
            Assert.DoesNotContain("Rhombus (395, 228", screen);
        }
    }

    [Fact]
    public void SkipReplacesFirstPieceAndCostsTwoSeconds()
    {
        using (var host = new HostRun())
        {
            string screen = PlaySession(host, "", "tap skipButton", "wait 0.6", "show");
            Assert.Contains("Trapeze (95, 228, -11)", screen);
            Assert.Contains("Rhombus (245, 228, -11)", screen);
            Assert.Contains("SingleTriangle (395, 228, -11)", screen);
            Assert.Contains("text \"58\"", screen);
            Assert.Contains("addStepLabel (420, 1069, -2) layer 0: text \"-2\"", screen);
        }
    }

    [Fact]
    public void HexagonScoresFliesToCounterCutsPiecesAndAddsTime()
    {
        using (var host = new HostRun())
        {
            // A blue trapeze on (4,5)-(4,7) and one on (5,7), (5,8), (6,8); the blue rhombus
            // dropped on (5,5)-(5,6) closes the hexagon.
            string output = PlaySession(host,
                "<Figure type=\"2\" row=\"4\" col=\"5\" color=\"2\" direction=\"0\" /><Figure type=\"2\" row=\"5\" col=\"7\" color=\"2\" direction=\"1\" />",
                "drag figurePanel/Rhombus 298.5 461", "show", "wait 0.6", "show", "wait 0.5", "show");
            string[] screens = output.Split("--- screen ---");
            Assert.Contains(" _curCount (100, 1069, -2.1) layer 0: text \"1\"", screens[1]);
            Assert.Contains("text \"70\"", screens[1]);
            Assert.Contains("text \"+10\"", screens[1]);

            var start = Regex.Match(screens[1], @"hexIcon \((\S+), (\S+),");
            var flying = Regex.Match(screens[2], @"hexIcon \((\S+), (\S+),");
            Assert.True(start.Success && flying.Success);
            Assert.True(float.Parse(flying.Groups[1].Value, CultureInfo.InvariantCulture) < 100
                && float.Parse(flying.Groups[2].Value, CultureInfo.InvariantCulture) > 1000);

            // The hexagon's cells are empty; what was left of the second trapeze is an upright rhombus.
            string after = screens[3];
            Assert.DoesNotContain("hexIcon", after);
            Assert.DoesNotContain("Trapeze (277, 685", after);
            Assert.DoesNotContain("Trapeze (363, 611", after);
            Assert.Matches(@"\( 5 , 8 \) [^\n]*\n\s+Rhombus \(406, 611, -1\)[^\n]*\n\s+_objectSprite \(406, 574", after);
        }
    }
}
