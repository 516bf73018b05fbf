/*
 * Keeps a fixed roster of five computer opponents whose names and scores persist in a DataTree
 * saved under "botsData". LoadFromFile fills the tree and may then raise bot scores if roughly a
 * day has passed. Bots builds its array lazily from the tree, with built-in defaults, and
 * SaveToFile writes names and scores back. Only the shared Instance may load or save, and saving
 * is blocked until a load has completed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

class BotManager
{
    private static BotManager _instance;
    /// <summary>
    /// Bots indexes _botNames and _startScore with every i below this count, so neither array may
    /// be shorter.
    /// </summary>
    private static int BOTS_COUNT = 5;

    private static string[] _botNames = new string[]
    {
        "Duckface", "Lovely", "Mr. Frog", "Kitty", "Timberman"
    };

    private static int[] _startScore = new int[]
    {
        9, 25, 37, 55, 73
    };

    private DataTree _botsData = new DataTree();

    public static BotManager Instance
    {
        get
        {
            if (_instance == null) 
            {
                _instance = new BotManager();
            }
            return _instance;
        }
    }
    
    private FBUserData[] _bots = null;
    public FBUserData[] Bots
    {
        get
        {
            if (_bots == null)
            {
                // The array is built once and cached, and later changes to _botsData are not
                // picked up. LoadFromFile must therefore run before anything reads Bots, or the
                // defaults stay. Keys are the index plus a field: for index 2, "2.Name" falls back
                // to "Mr. Frog" and "2.Score" falls back to 37.
                _bots = new FBUserData[BOTS_COUNT];
                for (int i = 0; i < BOTS_COUNT; ++i)
                {
                    _bots[i] = new FBUserData();
                    _bots[i].Name = _botsData.GetString(i+".Name", _botNames[i]);
                    _bots[i].Score = _botsData.GetInt32(i+".Score", _startScore[i]);

                    _bots[i].Picture = Resources.Load<Texture2D>("Bots/bot_" + i);
                }
            }
            return _bots;
        }
    }

    private string _lastUpdateTime = null;
    public string LastUpdateTime
    {
        get
        {
            if (_lastUpdateTime == null)
            {
                _lastUpdateTime = _botsData.GetString("LastUpdateTime", string.Empty);
                // An empty stored value means no time was ever saved. The current time is used and
                // written back, so the 23-hour clock starts now.
                if (_lastUpdateTime == string.Empty)
                {
                    _lastUpdateTime = DateTime.Now.ToString();
                    LastUpdateTime = _lastUpdateTime;
                }
            }
            else
            {
                _lastUpdateTime = _botsData.GetString("LastUpdateTime", string.Empty);
            }
            return _lastUpdateTime;
        }

        set
        {
            _botsData.SetString("LastUpdateTime", value);
        }
    }

    public FBUserData GetMinMax(int score)
    {
        // Picks the weakest bot still ahead of the given score. With scores 9, 25, 37, 55, 73 and
        // a score of 37, it returns the bot at 55. It returns null when no bot beats the score.
        return (from _x in Bots.OrderBy(_x => _x.Score) where _x.Score > score select _x).FirstOrDefault();
    }
    public FBUserData GetUser(int score)
    {
        FBUserData user = new FBUserData();
        user.Picture = Resources.Load<Texture2D>("Bots/player");
        user.Score = score;
        user.Name = "Player";

        return user;
    }
    public IEnumerable<FBUserData> GetLiders(int count)
    {
        return Bots.OrderByDescending(_x => _x.Score).Take(count);
    }

    private void UpdateBotsScore()
    {
        DateTime _oldTime = DateTime.Parse(this.LastUpdateTime);
        DateTime _currentTime = DateTime.Now;

        // If at least 23 hours have passed since the stored time, each bot gains a random
        // increment and the stamp moves to now; otherwise nothing changes.
        if ((_currentTime-_oldTime).TotalHours >= 23) 
        {
            foreach(FBUserData _data in this.Bots)
            {
                _data.Score += Help.Random.Next(0, 6);
            }
            this.LastUpdateTime = (_currentTime).ToString();
        }
    }

    public void SaveToFile(string filename = null, bool force = false)
    {
        if (!ReferenceEquals(this, _instance)) return;
        if (!_isLoaded) return;  // чтобы при попытке сохранить не загруженный дата нисетевой они его не обнулили

        for (int i = 0; i < BOTS_COUNT; ++i)
        {
            _botsData.SetString(i+".Name", this.Bots[i].Name);
            _botsData.SetInt32(i+".Score", this.Bots[i].Score);
        }
        Storage.Save(_botsData, "botsData", Storage.DataType.Binary);
    }
    
    public void LoadFromFile(string filename = null)
    {
        if (!ReferenceEquals(this, _instance)) return;

        // Both failure callbacks empty the tree, so the getters fall back to the default names,
        // the default scores and a fresh timestamp.
        Storage.Load(
            _botsData, 
            "botsData",
            Storage.DataType.Binary,
            e => _botsData.Clear(),
            e => _botsData.Clear()
        );
        
        // Runs after the load so that the elapsed time and the bot scores come from saved data.
        UpdateBotsScore();
        _isLoaded = true;
    }

    private bool _isLoaded;
}
