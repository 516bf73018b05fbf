using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// Jobs 7, 8, 9, 10, 21 and 24: the end of a game (time out, video offer, result dialog), the pause
/// and help dialogs, the back key and the motivation widget, each played through the host.
/// </summary>
public class GameEndTests
{
    /// <summary>
    /// A saved session of level 1 (the game's own XML) with the given score and seconds left, and
    /// a belt of blue trapezes, pointing up and down by turns: two in a row build a hexagon.
    /// </summary>
    public static string Session(int score, int seconds, bool videoWatched = false)
    {
        string trapezes = string.Concat(Enumerable.Range(0, 4).Select(i => "<Figure type=\"2\" color=\"2\" direction=\"" + (i % 2 * 3) + "\" />"));
        return "<Level><MaxSeconds>" + seconds + "</MaxSeconds><SecondsPerHex>10</SecondsPerHex><Score>" + score
            + "</Score><AdVideoWatched>" + (videoWatched ? "true" : "false") + "</AdVideoWatched><FigureStack><Count>3</Count>"
            + "<Colors><c>100</c></Colors><Figures><f>100</f></Figures><PredefinedStack>" + trapezes + "</PredefinedStack></FigureStack>"
            + "<Field RowCount=\"10\" ColCount=\"13\" Cells=\"00000000000000000111110000000111111100000111111111000111111111110011111111111"
            + "00011111111100000111111100000001111100000000000000000\"></Field></Level>";
    }

    /// <summary>
    /// Plays a script on a host whose data folder holds the session; returns the printed screens
    /// (index 0 is what was printed before the first show).
    /// </summary>
    private static string[] PlaySession(HostRun host, string session, params string[] commands)
    {
        File.WriteAllText(Path.Combine(host.DataPath, "session.dat"), session);
        string output = host.Play(new[] { "wait 1", "tap PlayButton", "wait 2" }.Concat(commands).ToArray());
        Assert.DoesNotContain("ERROR", output);
        return output.Split("--- screen ---");
    }

    [Fact]
    public void TimeOutOffersAVideoThatAddsTwentySecondsOnce()
    {
        using (var host = new HostRun())
        {
            // The first placed piece starts the clock; 4 seconds later time is out with 3 points.
            var screens = PlaySession(host, Session(3, 4), "drag figurePanel/Trapeze 320 535", "wait 6", "show",
                "tap VideoOfferButton", "wait 2", "show", "wait 20", "show");
            Assert.Contains("\"Times out\"", screens[1]);
            Assert.Contains("\"+20\"", screens[1]);
            Assert.Contains("[ads] shown RewardedVideo", screens[1]);
            Assert.Contains("label (386, 1069, -2) layer 0: text \"18\"", screens[2]);
            Assert.DoesNotContain("layer 8:", screens[2]);
            // Out of time again, with the video watched: the result comes without a second offer.
            Assert.Contains("\"Result\"", screens[3]);
            Assert.DoesNotContain("\"Times out\"", screens[3]);
        }
    }

    [Fact]
    public void ResultDialogShowsScoresAndLeadersThenPlaysAgainOrGoesBack()
    {
        using (var host = new HostRun())
        {
            var screens = PlaySession(host, Session(5, 4), "drag figurePanel/Trapeze 320 535", "wait 6", "tap closeBtn", "wait 1", "show",
                "tap playButton", "wait 2", "show", "back", "wait 1", "tap quitButton#2", "wait 1", "show",
                "tap quitButton", "wait 3", "show", "tap leaderBtn");
            string result = screens[1];
            Assert.Contains("\"Result\"", result);
            Assert.Equal(4, result.Split("userIcon (").Length - 1);
            Assert.Equal(1, result.Split("sprite crown").Length - 1);
            Assert.Contains("crown", result.Split("userIcon (")[1]);
            Assert.Contains("sprite medal_icon", result);
            Assert.Contains("title (456, 510, -23.1) layer 8: text \"Best\"", result);
            Assert.Contains("score (456, 383, -23.1) layer 8: text \"5\"", result);
            // Play again: an interstitial after 5 points, then the level anew.
            Assert.Contains("[ads] shown Interstitial", result);
            Assert.Contains("text \"60\"", screens[2]);
            Assert.Contains("_curCount (100, 1066, -2.1) layer 0: text \"0\"", screens[2]);
            Assert.DoesNotContain("layer 8:", screens[2]);
            // A game of 0 points: best stays 5, no medal, no ad; back goes to the start screen.
            Assert.Contains("score (184, 383, -23.1) layer 8: text \"0\"", screens[3]);
            Assert.DoesNotContain("medal_icon", screens[3]);
            Assert.DoesNotContain("[ads] shown Interstitial", screens[2] + screens[3]);
            Assert.Contains("sprite logo", screens[4]);
            Assert.Contains("[leaderboard] YOUR_LEADERBOARD_ID: 5", screens[4]);
            Assert.Empty(Directory.GetFiles(host.DataPath, "session*"));
        }
    }

    [Fact]
    public void PauseDialogStopsTheClockAndQuitEndsTheGame()
    {
        using (var host = new HostRun())
        {
            var screens = PlaySession(host, Session(3, 30), "drag figurePanel/Trapeze 320 535", "wait 3", "tap optionButton", "wait 10", "show",
                "tap playButton", "wait 2", "show", "wait 0.5", "tap optionButton", "wait 1", "tap quitButton#2", "wait 3", "show");
            string pause = screens[1];
            Assert.Contains("\"Pause\"", pause);
            foreach (var part in new[] { "sound_icon", "music_icon", "night_icon", "\"Remove ads\"", "\"Restore purchase\"",
                                         "fb_button", "\"Color blind\"", "quit_icon", "play_icon" })
            {
                Assert.Contains(part, pause);
            }
            Assert.Contains("text \"27\"", pause);
            Assert.Contains("text \"25\"", screens[2]);
            Assert.DoesNotContain("\"Pause\"", screens[2]);
            // Quit stops the clock: it still shows 25 behind the result dialog.
            Assert.Contains("\"Result\"", screens[3]);
            Assert.Contains("label (386, 1069, -2) layer 0: text \"25\"", screens[3]);
        }
    }

    [Fact]
    public void HelpDialogOpensFromTheQuestionMarkAndCloses()
    {
        using (var host = new HostRun())
        {
            var screens = PlaySession(host, Session(3, 30), "tap helpButton", "wait 1", "show", "tap closeBtn", "wait 1", "show");
            Assert.Contains("\"Guide\"", screens[1]);
            Assert.Contains("sprite help_guide", screens[1]);
            Assert.Contains("\"Tap to rotate the tiles on the belt.\"", screens[1]);
            Assert.DoesNotContain("layer 8:", screens[2]);
        }
    }

    [Fact]
    public void BackKeyPausesTheGameClosesDialogsAndQuitsFromTheStartScreen()
    {
        using (var host = new HostRun())
        {
            var screens = PlaySession(host, Session(3, 30), "back", "wait 1", "show", "back", "wait 1", "show",
                "back", "wait 1", "tap quitButton#2", "wait 1", "show", "back", "wait 3", "show", "back", "wait 1", "show");
            Assert.Contains("\"Pause\"", screens[1]);
            Assert.DoesNotContain("layer 8:", screens[2]);
            Assert.Contains("\"Result\"", screens[3]);
            Assert.Contains("sprite logo", screens[4]);
            // The last back quit the app, so the last show never ran.
            Assert.Equal(5, screens.Length);
        }
    }

    [Fact]
    public void MotivationWidgetShowsTheNextScoreAndDropsConfettiWhenBeaten()
    {
        using (var host = new HostRun())
        {
            // Signed in to Facebook with no friends' scores: the targets are the bots.
            File.WriteAllText(Path.Combine(host.DataPath, "session.dat"), Session(8, 60));
            string output = host.Play("wait 1", "tap _fbButton", "wait 3", "tap PlayButton", "wait 2", "show",
                "drag figurePanel/Trapeze 320 535", "wait 1", "drag figurePanel/Trapeze 320 535", "wait 3",
                "drag figurePanel/Trapeze 320 683", "wait 1", "drag figurePanel/Trapeze 320 683", "wait 0.5", "show", "wait 3", "show");
            Assert.DoesNotContain("ERROR", output);
            var screens = output.Split("--- screen ---");
            // 8 points: Duckface's 9 is within 10 points.
            Assert.Contains("Avatar (65, 969, -1.2) layer 0: sprite bot_0", screens[1]);
            Assert.Contains("\"Duckfac...\"", screens[1]);
            // Two hexagons make 10 points and beat it.
            Assert.Contains("text \"10\"", screens[2]);
            Assert.Contains("\"Beated!\"", screens[2]);
            Assert.Contains("Confetti(Clone)", screens[2]);
            // The confetti clears itself; the next bot (25) is too far ahead to appear.
            Assert.DoesNotContain("Confetti", screens[3]);
            Assert.DoesNotContain("Avatar (65, 969", screens[3]);
        }
    }
}
