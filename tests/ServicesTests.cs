/*
 * Drives the host through the store, Facebook and ad services and checks both the screen dumps and
 * the bracketed log lines the host prints for service calls, such as [store], [facebook] and
 * [ads]. Each test gets a fresh data folder from HostRun; one seeds session.dat with Session,
 * another overwrites playersData.dat between runs to turn ads off.
 */
using System.IO;
using Xunit;

/// <summary>
/// Jobs 16, 17 and 22 through the host: purchases, Facebook and ads.
/// </summary>
public class ServicesTests
{
    /// <summary>
    /// Saved session with score 7, which the Facebook test ends from the pause dialog so that a
    /// score is posted; its Cells has 130 characters, matching RowCount 10 times ColCount 13.
    /// </summary>
    private const string Session =
        "<?xml version=\"1.0\" encoding=\"utf-8\"?><Level><MaxSeconds>60</MaxSeconds><Score>7</Score>" +
        "<FigureStack><Count>3</Count><Colors><Red>50</Red><Green>50</Green></Colors>" +
        "<Figures><SingleTriangle>100</SingleTriangle></Figures></FigureStack>" +
        "<Field RowCount=\"10\" ColCount=\"13\" Cells=\"0000000000000000011111000000011111110000011111111100011111111111001111111111100011111111100000111111100000001111100000000000000000\"></Field></Level>";

    [Fact]
    public void RemoveAdsAndRestoreUnpaidSayWrongAndOkCloses()
    {
        using (var host = new HostRun())
        {
            // Four shows give screens 1 to 4; the purchase log line is printed before the first
            // show, so it is checked in screens[0].
            string[] screens = host.Play("wait 1", "tap removeAdsBtn", "back", "show", "wait 1", "show", "tap Ok", "wait 1", "show",
                "tap Settings", "wait 1", "tap restorePurchase", "wait 1", "show").Split("--- screen ---");
            Assert.Contains("[store] purchase com.example.game.iap.noads: not paid", screens[0]);
            // Until the store answers the dialog waits, and the back key does not close it.
            Assert.Contains("text \"Please wait...\"", screens[1]);
            Assert.Contains("sprite spinner", screens[1]);
            // A second later the waiting dialog is still up but now reports the failure, and only
            // tapping Ok removes it.
            Assert.Contains("WaitingDialog", screens[2]);
            Assert.Contains("Something goes wrong...", screens[2]);
            Assert.DoesNotContain("WaitingDialog", screens[3]);
            // removeAdsBtn is still there after the failed purchase; the restore, run after the
            // third show, prints into the same piece.
            Assert.Contains("removeAdsBtn", screens[3]);
            Assert.Contains("[store] restore: nothing to restore", screens[3]);
            Assert.Contains("Something goes wrong...", screens[4]);
        }
    }

    [Fact]
    public void FacebookSignsInFeedsTheResultLeaderboardAndSignsOut()
    {
        using (var host = new HostRun())
        {
            File.WriteAllText(Path.Combine(host.DataPath, "session.dat"), Session);
            // screens[1] holds the first dump and the score post from the game ended after it;
            // screens[2] holds the disconnect prompt and, after rateBtn is tapped on it, the
            // sign-out line.
            string[] screens = host.Play("wait 1", "tap _fbButton", "wait 3", "show",
                // a game of 7 points ended from the pause dialog: the result posts the score
                "tap PlayButton", "wait 2", "back", "wait 1", "tap quitButton#2", "wait 1", "tap quitButton", "wait 2",
                "tap _fbButton", "wait 1", "show", "tap rateBtn", "wait 1", "show",
                // signed in again, the scores hold the player: the result dialog shows its picture
                "tap _fbButton", "wait 3", "tap PlayButton", "wait 2", "back", "wait 1", "tap quitButton#2", "wait 1", "show")
                .Split("--- screen ---");
            Assert.Contains("[facebook] signed in as Player", screens[0]);
            // Full alpha on the checkmark marks the signed-in state; screens[3] expects alpha 0
            // after signing out.
            Assert.Contains("checkMark (533.3, 296, -10.1) layer 0: sprite checkMark 40x40 color(1.00, 1.00, 1.00, 1.00)", screens[1]);
            Assert.Contains("[facebook] POST me/scores -> ok", screens[1]);
            Assert.Contains("Are you sure you want to disconnect your Facebook?", screens[2]);
            Assert.Contains("[facebook] signed out", screens[2]);
            Assert.Contains("checkMark 40x40 color(1.00, 1.00, 1.00, 0.00)", screens[3]);
            // The second sign-in reads the scores back, and the result dialog of the next game
            // then draws an avatar texture.
            Assert.Contains("[facebook] GET 1234567890/scores -> ok", screens[3]);
            Assert.Contains("Avatar (505.3, 715, -12.2) layer 8: sprite texture 85x85", screens[4]);
            Assert.DoesNotContain("ERROR", string.Join("", screens));
        }
    }

    [Fact]
    public void BannerLiftsTheBeltAndCrossPromoWaitsForTheSecondSessionWithAdsOn()
    {
        using (var host = new HostRun())
        {
            string first = host.Play("wait 3", "tap PlayButton", "wait 2", "show");
            // Split gives one more piece than there are matches, so Length - 1 counts them: two
            // banner lines in the first session.
            Assert.Equal(2, first.Split("[ads] banner shown at Bottom").Length - 1);
            Assert.Contains("figurePanel (320, 228, -10)", first);
            Assert.DoesNotContain("[tapdaq]", first);

            // The second session; a game ended from the pause dialog and played again lifts the new belt too.
            string second = host.Play("wait 3", "tap PlayButton", "wait 2", "back", "wait 1", "tap quitButton#2", "wait 1",
                "tap playButton", "wait 2", "show");
            // Only in the second session does the interstitial load and show, right after the
            // banner line and in that order.
            Assert.Contains("[ads] banner shown at Bottom\n[tapdaq] interstitial loaded (default)\n[tapdaq] interstitial shown (default)", second);
            Assert.Contains("figurePanel (320, 228, -10)", second);

            var saved = new DataTree();
            // Marking the first session done and ads bought, written before the next host starts,
            // must silence every ad line and hide the remove-ads button.
            saved.SetBoolean("IsFirstSession", false);
            saved.SetBoolean("AdsDisabled", true);
            using (var writer = new BinaryWriter(File.Create(Path.Combine(host.DataPath, "playersData.dat"))))
            {
                saved.Serialize(writer);
            }
            string adsOff = host.Play("wait 3", "show");
            Assert.DoesNotContain("[ads]", adsOff);
            Assert.DoesNotContain("[tapdaq]", adsOff);
            Assert.DoesNotContain("removeAdsBtn", adsOff);
        }
    }
}
