/*
 * A lazily created singleton that holds the best score and player settings in one DataTree, stored
 * through Storage under "playersData" in binary form. Each property reads its key on the first
 * get, caches it in a nullable field, and on set updates both the cache and the tree. Values
 * cached before LoadFromFile keep those values afterwards, so loading should come first.
 * SaveToFile writes nothing until LoadFromFile has run, so pre-load defaults cannot overwrite
 * stored data.
 */
using System;

using UnityEngine;

internal class GameData
{
	private static GameData _instance;
	
	public static GameData Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameData();
			}
			return _instance;
		}
	}
	
	public int BestScore
	{
		get
		{
			if (!_bestScore.HasValue)
			{
				_bestScore = _playersData.GetInt32("BestScore", 0);
			}
			return _bestScore.Value;
		}
		set
		{
			_bestScore = value;
			_playersData.SetInt32("BestScore", value);
		}
	}
	
	public bool ColorBlindEnabled
	{
		get
		{
			if (!colorBlindEnabled.HasValue)
			{
				colorBlindEnabled = _playersData.GetBoolean("ColorBlindEnabled", false);
			}
			return colorBlindEnabled.Value;
		}
		set
		{
			colorBlindEnabled = value;
			_playersData.SetBoolean("ColorBlindEnabled", value);
		}
	}
	
	public bool MusicEnabled
	{
		get
		{
			if (!musicEnabled.HasValue)
			{
				musicEnabled = _playersData.GetBoolean("MusicEnabled", true);
			}
			return musicEnabled.Value;
		}
		set
		{
			musicEnabled = value;
			_playersData.SetBoolean("MusicEnabled", value);
		}
	}
	
	public bool SfxEnabled
	{
		get
		{
			if (!sfxEnabled.HasValue)
			{
				sfxEnabled = _playersData.GetBoolean("SfxEnabled", true);
			}
			return sfxEnabled.Value;
		}
		set
		{
			sfxEnabled = value;
			_playersData.SetBoolean("SfxEnabled", value);
		}
	}
	
	public System.Action ThemeChanged;
	
	public bool IsDarkTheme
	{
		get
		{
			if (!isDarkTheme.HasValue)
			{
				isDarkTheme = _playersData.GetBoolean("IsDarkTheme", true);
			}
			return isDarkTheme.Value;
		}
		set
		{
			// The comparison goes through the getter, so the stored value is read first if needed.
			// Only a real change is persisted and raises ThemeChanged; setting the same value does
			// nothing.
			if (IsDarkTheme != value)
			{
				isDarkTheme = value;
				_playersData.SetBoolean("IsDarkTheme", value);
				if(ThemeChanged != null)
					ThemeChanged();
			}
		}
	}
	
	public bool IsFirstSession
	{
		get
		{
			if (!_isFirstSession.HasValue)
			{
				_isFirstSession = _playersData.GetBoolean("IsFirstSession", true);
			}
			return _isFirstSession.Value;
		}
		set
		{
			_isFirstSession = value;
			_playersData.SetBoolean("IsFirstSession", value);
		}
	}
	
	public bool AdsDisabled
	{
		get
		{
			if (!_adsDisabled.HasValue)
			{
				_adsDisabled = _playersData.GetBoolean("AdsDisabled", false);
			}
			return _adsDisabled.Value;
		}
		set
		{
			_adsDisabled = value;
			_playersData.SetBoolean("AdsDisabled", value);
		}
	}
	
	private bool _isLoaded = false;
	
	private int? _bestScore = null;
	private bool? colorBlindEnabled = null;
	private bool? musicEnabled = null;
	private bool? sfxEnabled = null;
	private bool? isDarkTheme = null;
	private bool? _isFirstSession = null;
	private bool? _adsDisabled = null;
	
	private DataTree _playersData = new DataTree();
	
	private GameData() {}
	
	public void SaveToFile(string filename = null, bool force = false)
	{
		if(this != _instance)
			return;
		
		// Refuses to save before any load attempt.
		if(!_isLoaded)
			return;
		
		Storage.Save(_playersData, "playersData", Storage.DataType.Binary);
	}
	
	public void LoadFromFile(string filename = null)
	{
		if(this != _instance)
			return;
		
		// Both failure callbacks clear the tree, so a failed load leaves every property at its
		// default. _isLoaded becomes true either way, which lets later saves go ahead.
		Storage.Load(_playersData, "playersData", Storage.DataType.Binary,
			e =>
			{
				_playersData.Clear();
			},
			e =>
			{
				_playersData.Clear();
			});
		
		_isLoaded = true;
	}
}
