using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// The rules at the end of a game (Gameplay.GameOver), called in the booted game: the video offer
/// needs more than 2 points; the ad after the result needs 5 points and no video, and every fifth
/// such ad is a cross-promo.
/// </summary>
[Collection("game")]
public class GameEndRuleTests
{
    private readonly GameInProcess _game;

    public GameEndRuleTests(GameInProcess game)
    {
        _game = game;
    }

    [Fact]
    public void GameOverOffersTheVideoAboveTwoPointsAndAdsAfterFiveEveryFifthACrossPromo()
    {
        string session = Path.Combine(_game.DataPath, "session.dat");
        var log = new StringWriter();
        var console = Console.Out;
        Console.SetOut(log);
        try
        {
            // Each game ends at once; play again on its result loads the next one's session.
            var games = new List<(int, bool)> { (5, false), (2, false), (5, true) };
            games.AddRange(Enumerable.Repeat((5, false), 9));
            File.WriteAllText(session, GameEndTests.Session(5, 60));
            if (Gameplay.Instance == null)
            {
                log.Write(_game.Play("wait 1", "tap PlayButton", "wait 2"));
            }
            else
            {
                Gameplay.Instance.LoadLevel(1);
            }

            for (int i = 0; i < games.Count; i++)
            {
                Assert.Equal(games[i].Item1, Gameplay.Instance.CurLevel.Score);
                bool offer = games[i].Item1 > 2 && !games[i].Item2;
                Gameplay.Instance.GameOver(FailReason.TimeOut);
                string screen = _game.Play("wait 1", "show");
                Assert.Contains(offer ? "\"Times out\"" : "\"Result\"", screen);
                Assert.DoesNotContain(offer ? "\"Result\"" : "\"Times out\"", screen);
                if (offer)
                {
                    _game.Play("back", "wait 1");
                }

                bool last = i == games.Count - 1;
                if (!last)
                {
                    File.WriteAllText(session, GameEndTests.Session(games[i + 1].Item1, 60, games[i + 1].Item2));
                }
                UnityEngine.Object.FindObjectOfType<ResultDialog>().InvokeClosing(last ? DialogResult.Negative : DialogResult.Positive);
                log.Write(_game.Play(last ? "wait 3" : "wait 1"));
            }
        }
        finally
        {
            Console.SetOut(console);
        }

        // Ten games earn an ad (not the one of 2 points nor the one with a video); every fifth ad is
        // the cross-promo.
        string ads = string.Concat(log.ToString().Split('\n')
            .Where(line => line.StartsWith("[ads] shown Interstitial") || line.StartsWith("[tapdaq]")).Select(line => line[1]));
        Assert.Equal(10, ads.Length);
        Assert.Equal(2, ads.Count(c => c == 't'));
        Assert.Equal(ads.IndexOf('t') + 5, ads.LastIndexOf('t'));
    }
}
