/*
 * Plays scripted sessions through HostRun to check what is kept between runs: the tutorial giving
 * way to the normal level, a game saved on leaving and restored by Play, and settings, best score
 * and bot scores kept across restarts. Each Play call starts a new host process on the same data
 * folder, so a later call sees only what an earlier one left on disk. Tests seed files before the
 * first call, either session XML written as text or DataTree files through Write, and one reads a
 * file back afterwards.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class SaveTests
{
    [Fact]
    public void FirstGameIsTheTutorialAndTheNextIsTheNormalLevel()
    {
        using (var host = new HostRun())
        {
            // Each show prints a screen marker, so after Split index 0 holds what came before the
            // first show and index n holds the nth show's dump plus anything printed before the
            // next one; the six shows here give indexes 1 to 6.
            string[] screens = host.Play("wait 1", "tap PlayButton", "wait 2", "show",
                // Step 1: only the first trapeze and the cells of its half may be used.
                "tap TutorialDialog/_bkg", "wait 1", "drag figurePanel/Trapeze 234 646", "wait 1", "show",
                "drag figurePanel/Trapeze 320 498", "wait 1", "tap TutorialDialog/_bkg", "wait 1",
                "drag figurePanel/Trapeze 320 498", "wait 2", "show",
                "tap TutorialDialog/_bkg", "wait 1", "tap TutorialDialog/_bkg", "wait 1",
                "tap skipButton", "wait 2", "tap TutorialDialog/_bkg", "wait 1", "tap Rhombus", "wait 1", "show",
                // Free play: a cell outside the tutorial's hexagon takes a piece.
                "tap TutorialDialog/_bkg", "wait 1", "drag figurePanel/SingleTriangle 191 537", "wait 1", "show",
                "tap optionButton", "wait 1", "tap quitButton#2", "wait 2", "tap playButton", "wait 2", "show")
                .Split("--- screen ---");

            Assert.Contains("TutorialLevel (", screens[1]);
            Assert.Contains("text \"Welcome!\"", screens[1]);
            Assert.Contains("sprite hand ", screens[2]);
            // The trapeze is still on the belt at (95, 228) after the first drag to (234, 646), so
            // that drop was not accepted.
            Assert.Contains("Trapeze (95, 228, -11)", screens[2]);
            Assert.Contains("text \"Hexagon!\"", screens[3]);
            Assert.Contains("_curCount (100, 1069, -2.1) layer 0: text \"1\"", screens[3]);
            Assert.Contains("text \"Good luck!\"", screens[4]);
            // The single triangle placed at (148, 685) with no tutorial dialog left shows free
            // play has taken over.
            Assert.Contains("SingleTriangle (148, 685, -1)", screens[5]);
            Assert.DoesNotContain("TutorialDialog", screens[5]);
            // After quitting and pressing play again the normal level loads with no trace of the
            // tutorial, so the tutorial runs only for the first game.
            Assert.Contains("  Level (", screens[6]);
            Assert.DoesNotContain("Tutorial", screens[6]);
        }
    }

    [Fact]
    public void LeavingDuringAGameSavesItAndPlayRestoresIt()
    {
        using (var host = new HostRun())
        {
            // A saved session with a known belt and a rhombus on the board.
            File.WriteAllText(Path.Combine(host.DataPath, "session.dat"),
                "<Level><MaxSeconds>45</MaxSeconds><Score>3</Score><FigureStack><Count>3</Count>" +
                "<PredefinedStack><Figure type=\"0\" color=\"5\" direction=\"0\" /><Figure type=\"5\" color=\"0\" direction=\"3\" />" +
                "<Figure type=\"6\" color=\"2\" direction=\"0\" /></PredefinedStack></FigureStack>" +
                "<Field RowCount=\"10\" ColCount=\"13\" Cells=\"0000000000000000011111000000011111110000011111111100011111111111001111111111100011111111100000111111100000001111100000000000000000\">" +
                "<Objects><Figure type=\"1\" row=\"6\" col=\"6\" color=\"1\" direction=\"0\" /></Objects></Field></Level>");

            // The first host places a piece, waits and ends its script paused; the second host
            // starts from whatever the first left in session.dat.
            host.Play("wait 1", "tap PlayButton", "wait 2", "drag figurePanel/SingleTriangle 191 537", "wait 3.5", "pause");
            string screen = host.Play("wait 1", "tap PlayButton", "wait 2", "show");

            Assert.Contains("  Level (", screen);
            Assert.Contains("SingleTriangle (148, 685, -1)", screen);
            // The rhombus comes from the seeded Objects, the belt pieces from the seeded
            // PredefinedStack, and the single triangle from the first host's drag, so all three
            // sources survive the restart.
            Assert.Contains("Rhombus (320, 537, -1)", screen);
            Assert.Contains("Pacman (95, 228, -11)", screen);
            Assert.Contains("Hexagon (245, 228, -11)", screen);
            Assert.Contains("_curCount (100, 1069, -2.1) layer 0: text \"3\"", screen);
            // The label reads 42 rather than the saved 45, so time played in the first host was
            // kept.
            Assert.Contains("label (386, 1069, -2) layer 0: text \"42\"", screen);
        }
    }

    [Fact]
    public void SettingsAndBotsSurviveARestartAndBotsGainOnceADay()
    {
        using (var host = new HostRun())
        {
            // Ads were bought and a best score made before; the bots were last updated two days ago.
            var players = new DataTree();
            // The best score 7 and AdsDisabled seeded here must reappear in the second run as
            // hexLabel 7 and as no ad lines or remove-ads button.
            players.SetInt32("BestScore", 7);
            players.SetBoolean("AdsDisabled", true);
            var bots = new DataTree();
            bots.SetString("4.Name", "Zed");
            bots.SetInt32("4.Score", 80);
            // Written with the current culture's ToString and read back with DateTime.Parse at the
            // end, so both ends use the same format.
            bots.SetString("LastUpdateTime", DateTime.Now.AddDays(-2).ToString());
            Write(players, Path.Combine(host.DataPath, "playersData.dat"));
            Write(bots, Path.Combine(host.DataPath, "botsData.dat"));

            // The first session: sound, music, theme and colour blind switched in the pause dialog.
            string first = host.Play("wait 1", "tap PlayButton", "wait 2", "tap TutorialDialog/_bkg", "wait 1",
                "tap optionButton", "wait 1", "tap SfxButton", "tap SfxButton#2", "tap Content/leaderBtn", "tap quitButton",
                "tap quitButton#2", "wait 2", "show", "tap quitButton", "wait 2");
            // The second host shows the start screen, opens and closes settings, then plays and
            // ends a game; its output is checked for every switch made in the first host.
            string second = host.Play("wait 1", "show", "tap Settings", "wait 1", "show", "tap closeBtn", "wait 1",
                "tap PlayButton", "wait 2", "tap optionButton", "wait 1", "tap quitButton#2", "wait 2", "show");

            Assert.DoesNotContain("[ads]", first + second);
            Assert.DoesNotContain("removeAdsBtn", second);
            Assert.Contains("hexLabel (320, 898, -16) layer 0: text \"7\"", second);
            Assert.Contains("themeBtn (480, 588, -10) layer 0: sprite day_icon", second);
            Assert.Contains("audio color6_menu_theme playing loop mute", second);
            Assert.Contains("sound_icon 110x110 color(1.00, 1.00, 1.00, 0.50)", second);
            Assert.Contains("music_icon 110x110 color(1.00, 1.00, 1.00, 0.50)", second);
            Assert.Contains("checkMark 40x40 color(1.00, 1.00, 1.00, 1.00)", second);
            Assert.Contains("  Level (", second);
            Assert.DoesNotContain("TutorialLevel", second);
            Assert.Contains("sprite blind_icon", second);

            // The leader is the renamed bot with its daily gain of 0 to 5, the same after the restart.
            var leader = new Regex("sprite bot_4 85x85.*\\n.*text \"(\\d+)\".*\\n.*text \"Zed\"");
            int gained = int.Parse(leader.Match(first).Groups[1].Value);
            // Seeded at 80, a single daily gain of 0 to 5 gives 80 to 85 even though the last
            // update was two days back; the equality with the second run shows a restart on the
            // same day adds nothing.
            Assert.InRange(gained, 80, 85);
            Assert.Equal(gained, int.Parse(leader.Match(second).Groups[1].Value));
            var saved = new DataTree();
            using (var reader = new BinaryReader(File.OpenRead(Path.Combine(host.DataPath, "botsData.dat"))))
            {
                saved.Deserialize(reader);
            }
            // LastUpdateTime must have been rewritten during the runs: it now falls within the
            // last hour instead of two days back.
            Assert.InRange(DateTime.Parse(saved.GetString("LastUpdateTime", "")), DateTime.Now.AddHours(-1), DateTime.Now);
        }
    }

    /// <summary>
    /// Serializes the tree into a new file, replacing any old one; the using block closes it before
    /// a host process opens it.
    /// </summary>
    private static void Write(DataTree tree, string path)
    {
        using (var writer = new BinaryWriter(File.Create(path)))
        {
            tree.Serialize(writer);
        }
    }
}
