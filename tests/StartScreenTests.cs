/*
 * Checks the start screen and the features it shares with the game by running HostRun scripts and
 * searching the printed screen dumps and log lines. SaveSession writes a small session.dat before
 * the first host starts so a game opens on a known board and belt; PlayAndQuit ends such a game
 * and returns to the start screen, which records its score. Line picks one object's line out of a
 * dump when a colour or sprite must be checked on that object alone. Tests that run Play twice
 * rely on the second host reading what the first saved, such as theme, colour-blind mode and best
 * score.
 */
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// Jobs of the start screen and of what it shares with the game: the buttons and the best score,
/// the settings dialog, the theme, colour-blind mode, the rate dialog, the leaderboard and sound.
/// </summary>
public class StartScreenTests
{
    /// <summary>
    /// Board for SaveSession's Field; its 130 characters match RowCount 10 times ColCount 13.
    /// </summary>
    private const string Cells = "0000000000000000011111000000011111110000011111111100011111111111001111111111100011111111100000111111100000001111100000000000000000";

    /// <summary>
    /// Ends the game from the pause dialog and goes back to the start screen from the result dialog.
    /// </summary>
    private static readonly string[] PlayAndQuit =
    {
        "wait 1", "tap PlayButton", "wait 3", "tap optionButton", "wait 1", "tap quitButton#2", "wait 2", "tap closeBtn", "wait 3",
    };

    /// <summary>
    /// Saves a session in the data folder: level 1's board with the score and, first on the belt, a
    /// blue upward trapeze and a yellow downward big triangle.
    /// </summary>
    private static void SaveSession(HostRun host, int score)
    {
        // The score is spliced in as text; one test saves 4 and later finds 4 as the best score,
        // another finds it on the leaderboard.
        File.WriteAllText(Path.Combine(host.DataPath, "session.dat"),
            "<Level><MaxSeconds>60</MaxSeconds><Score>" + score + "</Score><FigureStack><Count>3</Count>"
            + "<Colors><c>100</c></Colors><Figures><f>0</f><f>0</f><f>100</f></Figures><PredefinedStack>"
            + "<Figure type=\"2\" color=\"2\" direction=\"0\" /><Figure type=\"4\" color=\"3\" direction=\"3\" />"
            + "</PredefinedStack></FigureStack><Field RowCount=\"10\" ColCount=\"13\" Cells=\"" + Cells + "\"></Field></Level>");
    }

    /// <summary>
    /// Returns the first line whose text after leading spaces starts with the prefix; a prefix such
    /// as bkg also matches longer names, and First throws when no line matches, which fails the
    /// test.
    /// </summary>
    private static string Line(string screen, string start)
    {
        return screen.Split('\n').First(line => line.TrimStart().StartsWith(start));
    }

    [Fact]
    public void StartScreenShowsButtonsAndTheBestScore()
    {
        using (var host = new HostRun())
        {
            SaveSession(host, 4);
            // The only show comes before PlayAndQuit, so it captures the start screen without a
            // best score, while screen still holds the whole run's output, so ERROR is searched
            // over all of it.
            string screen = host.Play(new[] { "wait 1", "show" }.Concat(PlayAndQuit).ToArray());
            foreach (var part in new[] { "sprite logo", "PlayButton", "sprite leader_icon", "sprite rate_icon", "themeBtn", "sprite fb_button", "text \"Remove ads\"", "sprite settings_icon" })
            {
                Assert.Contains(part, screen);
            }
            Assert.DoesNotContain("hexLabel", screen);
            Assert.DoesNotContain("ERROR", screen);

            // A new host on the same folder now shows the hex icon and a best score of 4, the
            // score of the session ended by PlayAndQuit.
            screen = host.Play("wait 1", "show");
            Assert.Contains("sprite colored_hex_icon", screen);
            Assert.Contains("text \"4\"", Line(screen, "hexLabel"));
        }
    }

    [Fact]
    public void SettingsDialogSwitchesSoundMusicThemeAndColourBlind()
    {
        using (var host = new HostRun())
        {
            string screen = host.Play("wait 1", "tap Settings", "wait 1", "show",
                "tap SfxButton", "tap SfxButton#2", "tap leaderBtn#3", "tap quitButton", "tap restorePurchase", "wait 2", "show",
                "tap Ok", "wait 1", "show", "tap closeBtn", "wait 1", "show");
            var shows = screen.Split("--- screen ---");
            Assert.Contains("text \"Settings\"", shows[1]);
            foreach (var part in new[] { "sound_icon", "music_icon", "night_icon", "\"Color blind\"", "\"Remove ads\"", "\"Restore purchase\"" })
            {
                // Only the text after modalCamera is searched, so these parts must be inside the
                // dialog, not merely on the start screen behind it.
                Assert.Contains(part, shows[1].Substring(shows[1].IndexOf("modalCamera")));
            }
            // The restore log line is printed after the first show, so it falls in shows[1].
            Assert.Contains("[store] restore: nothing to restore", shows[1]);
            Assert.Contains("Something goes wrong", shows[2]);
            // After the taps the sound and music icons sit at half alpha, the theme icon has
            // turned to day and the colour-blind check is full; the menu music keeps playing but
            // muted.
            Assert.Contains("sprite sound_icon 110x110 color(1.00, 1.00, 1.00, 0.50)", shows[3]);
            Assert.Contains("sprite music_icon 110x110 color(1.00, 1.00, 1.00, 0.50)", shows[3]);
            Assert.Contains("layer 8: sprite day_icon", shows[3]);
            Assert.Contains("checkMark 40x40 color(1.00, 1.00, 1.00, 1.00)", shows[3]);
            Assert.Contains("audio color6_menu_theme playing loop mute", shows[3]);
            Assert.DoesNotContain("modalCamera", shows[4]);
        }
    }

    [Fact]
    public void ThemeRecoloursBothScreensAndIsKept()
    {
        using (var host = new HostRun())
        {
            SaveSession(host, 0);
            // The first show comes 0.1 seconds after the tap, the second a second later, the third
            // inside a game.
            string screen = host.Play("wait 1", "tap themeBtn", "wait 0.1", "show", "wait 1", "show", "tap PlayButton", "wait 3", "show");
            var shows = screen.Split("--- screen ---");
            // At 0.1 seconds the background is neither the dark nor the white colour, so the theme
            // change fades rather than jumps.
            Assert.DoesNotContain("color(0.17, 0.20, 0.24, 1.00)", Line(shows[1], "bkg"));
            Assert.DoesNotContain("color(1.00, 1.00, 1.00, 1.00)", Line(shows[1], "bkg"));
            Assert.Contains("color(1.00, 1.00, 1.00, 1.00)", Line(shows[2], "bkg"));
            Assert.Contains("sprite day_icon", Line(shows[2], "themeBtn"));
            // In the game the light theme makes background and tape white and the count black.
            Assert.Contains("mesh 640x1136 color(1.00, 1.00, 1.00, 1.00)", Line(shows[3], "bkg"));
            Assert.Contains("color(1.00, 1.00, 1.00, 1.00)", Line(shows[3], "tape"));
            Assert.Contains("color(0.00, 0.00, 0.00, 1.00)", Line(shows[3], "_curCount"));

            // A new host keeps the light theme on the start screen; tapping leaderBtn in the pause
            // dialog then switches back to dark inside the game, recolouring background, tape,
            // count and the stroke sprites.
            screen = host.Play("wait 1", "show", "tap PlayButton", "wait 3", "tap optionButton", "wait 1", "tap leaderBtn", "wait 1", "show");
            shows = screen.Split("--- screen ---");
            Assert.Contains("sprite Rect 640x1136 color(1.00, 1.00, 1.00, 1.00)", Line(shows[1], "bkg"));
            Assert.Contains("sprite day_icon", Line(shows[1], "themeBtn"));
            Assert.Contains("mesh 640x1136 color(0.17, 0.20, 0.24, 1.00)", Line(shows[2], "bkg"));
            Assert.Contains("color(0.09, 0.14, 0.20, 1.00)", Line(shows[2], "tape"));
            Assert.Contains("color(1.00, 1.00, 1.00, 1.00)", Line(shows[2], "_curCount"));
            Assert.Contains("sprite stroke 96x84 color(0.11, 0.15, 0.21, 1.00)", shows[2]);
        }
    }

    [Fact]
    public void ColourBlindSymbolsSitOnThePiecesSwitchLiveAndAreKept()
    {
        using (var host = new HostRun())
        {
            SaveSession(host, 0);
            // Each pass opens the pause dialog, taps quitButton to switch colour-blind mode and
            // resumes; three passes leave it on, off, then on, so shows[1] is taken with it on,
            // shows[2] with it off, and the second host starts with it on.
            string[] colourBlind = { "tap optionButton", "wait 1", "tap quitButton", "wait 0.5", "tap playButton", "wait 1" };
            string screen = host.Play(new[] { "wait 1", "tap PlayButton", "wait 3", "drag Trapeze 320 685", "wait 1" }
                .Concat(colourBlind).Concat(new[] { "show" })
                .Concat(colourBlind).Concat(new[] { "drag BigTriangle 277 907", "wait 1", "show" })
                .Concat(colourBlind).ToArray());
            var shows = screen.Split("--- screen ---");
            // The placed trapeze fills cells (1, 4), (1, 5) and (1, 6), at y 907.
            Assert.Contains("icon (234, 919, -2.1) layer 0: sprite blind_icon_3 24x24 color(1.00, 1.00, 1.00, 1.00)", shows[1]);
            // The trapeze symbols step 43 apart in x (234, 277, 320) and alternate 12 either side
            // of y 907: 919, 895, 919.
            Assert.Contains("icon (277, 895, -2.1) layer 0: sprite blind_icon_3", shows[1]);
            Assert.Contains("icon (320, 919, -2.1) layer 0: sprite blind_icon_3", shows[1]);
            // The downward big triangle on the belt: three symbols above, one below.
            Assert.Contains("icon (95, 195.6, -11.1) layer 0: sprite blind_icon_5", shows[1]);
            Assert.Contains("icon (95, 260.4, -11.1) layer 0: sprite blind_icon_5", shows[1]);
            // The side symbols sit 28.4 either side of x 95 (123.4 and 66.6) at y 244.5, with the
            // others at 195.6 and 260.4.
            Assert.Contains("icon (123.4, 244.5, -11.1) layer 0: sprite blind_icon_5", shows[1]);
            Assert.Contains("icon (66.6, 244.5, -11.1) layer 0: sprite blind_icon_5", shows[1]);
            // Switched off, a drag over the placed trapeze (red, then cleared) leaves its symbols hidden.
            Assert.DoesNotContain("blind_icon_3 24x24 color(1.00, 1.00, 1.00, 1.00)", shows[2]);

            // The third pass left colour-blind mode on, so a new host shows symbols on both the
            // placed trapeze and the belt piece.
            screen = host.Play("wait 1", "tap PlayButton", "wait 3", "show");
            Assert.Contains("icon (234, 919, -2.1) layer 0: sprite blind_icon_3 24x24 color(1.00, 1.00, 1.00, 1.00)", screen);
            Assert.Contains("sprite blind_icon_5 24x24 color(1.00, 1.00, 1.00, 1.00)", screen);
        }
    }

    [Fact]
    public void RateDialogShowsFiveStarsAndOpensTheStore()
    {
        using (var host = new HostRun())
        {
            // leaderBtn#2 opens the rate dialog; the star count uses pieces minus one, so five
            // matches give six pieces.
            string screen = host.Play("wait 1", "tap leaderBtn#2", "wait 1", "show", "tap rateBtn", "wait 1", "show");
            var shows = screen.Split("--- screen ---");
            Assert.Contains("text \"Rate\"", shows[1]);
            Assert.Equal(5, shows[1].Split("sprite star_icon").Length - 1);
            // Tapping rateBtn prints the store link and closes the dialog, so shows[2] has no
            // modalCamera.
            Assert.Contains("[url] market://details?id=com.example.game", screen);
            Assert.DoesNotContain("modalCamera", shows[2]);
        }
    }

    [Fact]
    public void LeaderboardButtonShowsTheScores()
    {
        using (var host = new HostRun())
        {
            SaveSession(host, 4);
            // One script: leaderBtn before any game, PlayAndQuit with the saved score 4, then
            // leaderBtn again.
            string output = host.Play(new[] { "wait 1", "tap leaderBtn" }.Concat(PlayAndQuit).Concat(new[] { "tap leaderBtn" }).ToArray());
            int before = output.IndexOf("[leaderboard] no scores yet");
            Assert.True(before >= 0);
            // IndexOf returns -1 when text is missing, so the first check needs the empty message
            // and the second needs the score line to come after it.
            Assert.True(output.IndexOf("[leaderboard] YOUR_LEADERBOARD_ID: 4") > before);
        }
    }

    [Fact]
    public void SoundPlaysMusicAndEffectsMutesAndMufflesBehindDialogs()
    {
        using (var host = new HostRun())
        {
            SaveSession(host, 0);
            // Five shows: after the menu tap, after tapping the belt's big triangle, after placing
            // the trapeze, with the pause dialog open, and after muting and resuming.
            string screen = host.Play("wait 1", "tap leaderBtn", "show", "tap PlayButton", "wait 3", "tap BigTriangle", "show",
                "wait 1", "drag Trapeze 320 685", "show", "tap optionButton", "show",
                "wait 1", "tap SfxButton", "tap SfxButton#2", "tap playButton", "wait 1", "tap skipButton", "show");
            var shows = screen.Split("--- screen ---");
            Assert.Contains("SoundManager (0, 0, 0) layer 0: audio ui_button playing", shows[1]);
            Assert.Contains("audio color6_menu_theme playing loop; lowpass off", shows[1]);
            Assert.Contains("audio color6_game_theme playing loop; lowpass off", shows[2]);
            Assert.Contains("SoundManager (0, 0, 0) layer 0: audio crystal_flip", shows[2]);
            Assert.Contains("SoundManager (0, 0, 0) layer 0: audio crystal_place playing", shows[3]);
            Assert.Contains("SoundManager (0, 0, 0) layer 0: audio ui_window_in playing", shows[4]);
            // The open pause dialog puts a 1000 Hz lowpass on the game music, which shows[5] finds
            // lifted again after resuming.
            Assert.Contains("audio color6_game_theme playing loop; lowpass 1000 Hz", shows[4]);
            // After the mute toggles the effects source reports none, stopped and muted, while the
            // music keeps looping but muted.
            Assert.Contains("SoundManager (0, 0, 0) layer 0: audio none stopped mute", shows[5]);
            Assert.Contains("audio color6_game_theme playing loop mute; lowpass off", shows[5]);
        }
    }
}
