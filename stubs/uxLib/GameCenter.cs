// Stand-in for uxLib's Game Center module (namespace uxLib.GameCenter): keeps the best score set per
// leaderboard, prints them when the leaderboards are shown, and raises LeaderboardChanged on sync.
using System;
using System.Collections.Generic;

namespace uxLib.GameCenter
{
    /// <summary>One leaderboard and the player's best score on it.</summary>
    public class uxLeaderboard
    {
        internal uxLeaderboard(string id)
        {
            Id = id;
        }

        public string Id { get; private set; }
        public int Score { get; internal set; }
    }

    /// <summary>The leaderboards by id, in the order they were first scored.</summary>
    public class uxLeaderboards
    {
        internal readonly List<uxLeaderboard> All = new List<uxLeaderboard>();

        /// <summary>Reports a score; the board keeps the best one.</summary>
        public void SetScore(string leaderboardId, int score)
        {
            var board = All.Find(b => b.Id == leaderboardId);
            if (board == null)
            {
                board = new uxLeaderboard(leaderboardId) { Score = score };
                All.Add(board);
            }
            else if (score > board.Score)
            {
                board.Score = score;
            }
        }
    }

    public class uxGameCenterSettings
    {
    }

    public class uxGameCenter
    {
        private static readonly uxGameCenter _instance = new uxGameCenter();
        private readonly uxLeaderboards _leaderboards = new uxLeaderboards();

        public static uxGameCenter Instance
        {
            get { return _instance; }
        }

        /// <summary>Raised for each leaderboard when it is synchronised.</summary>
        public event Action<uxLeaderboard> LeaderboardChanged;

        public uxLeaderboards Leaderboards
        {
            get { return _leaderboards; }
        }

        public void Synchronize()
        {
            foreach (var board in _leaderboards.All.ToArray())
            {
                if (LeaderboardChanged != null)
                    LeaderboardChanged(board);
            }
        }

        /// <summary>The leaderboard screen: one printed line per board.</summary>
        public void ShowLeaderboards()
        {
            if (_leaderboards.All.Count == 0)
                Console.WriteLine("[leaderboard] no scores yet");
            foreach (var board in _leaderboards.All)
                Console.WriteLine("[leaderboard] {0}: {1}", board.Id, board.Score);
        }
    }
}
