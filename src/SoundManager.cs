using UnityEngine;

/// <summary>
/// Plays the background music and the sound effects. Made on first use on its own "SoundManager"
/// object, which survives scene loads. The music plays on a child object "Music" together with
/// a low-pass filter, so the filter muffles the music only and never the effects. The mute
/// switches are kept in GameData, so they survive restarts.
/// </summary>
public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Cut-off of the low-pass filter, in Hz: the music sounds muffled behind a dialog.
    /// </summary>
    private const float LOWPASS_CUTOFF = 1000f;

    private static SoundManager _instance;

    /// <summary>
    /// The one sound manager, made with its object on first use.
    /// </summary>
    public static SoundManager Instance
    {
        get
        {
            if (_instance == null)
            {
                var managerObject = new GameObject("SoundManager");
                DontDestroyOnLoad(managerObject);
                _instance = managerObject.AddComponent<SoundManager>();
            }
            return _instance;
        }
    }

    private AudioSource _music;
    private AudioSource _sfx;
    private AudioLowPassFilter _lowpass;

    /// <summary>
    /// Music mute switch; true keeps the music playing silently. Stored as
    /// GameData.MusicEnabled (inverted).
    /// </summary>
    public bool MuteMusic
    {
        get
        {
            return !GameData.Instance.MusicEnabled;
        }
        set
        {
            GameData.Instance.MusicEnabled = !value;
            _music.mute = value;
        }
    }

    /// <summary>
    /// Sound effect mute switch; while true no effect starts and a looping one goes silent.
    /// Stored as GameData.SfxEnabled (inverted).
    /// </summary>
    public bool MuteSfx
    {
        get
        {
            return !GameData.Instance.SfxEnabled;
        }
        set
        {
            GameData.Instance.SfxEnabled = !value;
            _sfx.mute = value;
        }
    }

    private void Awake()
    {
        // Only the object made by Instance plays; a stray second manager removes itself.
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;

        _sfx = gameObject.AddComponent<AudioSource>();
        _sfx.loop = false;
        _sfx.mute = MuteSfx;

        var musicObject = new GameObject("Music");
        musicObject.transform.parent = transform;

        _music = musicObject.AddComponent<AudioSource>();
        _music.loop = true;
        _music.mute = MuteMusic;

        _lowpass = musicObject.AddComponent<AudioLowPassFilter>();
        _lowpass.cutoffFrequency = LOWPASS_CUTOFF;
        _lowpass.enabled = false;
    }

    /// <summary>
    /// Loops the clip at the Resources path (no extension, e.g. "Audio/Music/color6_game_theme")
    /// as the music. The same clip already playing goes on undisturbed; a muted music still
    /// plays silently, so unmuting resumes it.
    /// </summary>
    public void PlayMusic(string resourcePath)
    {
        AudioClip clip = Resources.Load<AudioClip>(resourcePath);
        if (clip == null)
        {
            Debug.LogErrorFormat("SoundManager: no music '{0}'", resourcePath);
            _music.Stop();
            _music.clip = null;
            return;
        }

        // The mute switch may have been loaded from the save since the source was made.
        _music.mute = MuteMusic;

        if (_music.clip == clip && _music.isPlaying)
        {
            return;
        }

        _music.Stop();
        _music.clip = clip;
        _music.loop = true;
        _music.Play();
    }

    /// <summary>
    /// Plays the sound effect at the Resources path (no extension, e.g. "Audio/Sfx/ui_button")
    /// unless effects are muted.
    /// </summary>
    public void PlaySfx(string resourcePath, bool loop = false)
    {
        if (MuteSfx)
        {
            return;
        }

        AudioClip clip = Resources.Load<AudioClip>(resourcePath);
        if (clip == null)
        {
            Debug.LogErrorFormat("SoundManager: no sound '{0}'", resourcePath);
            return;
        }

        PlaySfx(clip, loop);
    }

    /// <summary>
    /// Plays the clip as a sound effect unless effects are muted; a null clip does nothing. A
    /// one-shot plays over whatever is playing; a looping clip replaces the previous looping one.
    /// </summary>
    public void PlaySfx(AudioClip clip, bool loop)
    {
        if (clip == null || MuteSfx)
        {
            return;
        }

        _sfx.mute = false;

        if (loop)
        {
            _sfx.Stop();
            _sfx.clip = clip;
            _sfx.loop = true;
            _sfx.Play();
        }
        else
        {
            _sfx.PlayOneShot(clip);
        }
    }

    /// <summary>
    /// Switches the low-pass filter on the music on (muffled, e.g. behind a dialog) or off.
    /// </summary>
    public void Lowpass(bool on)
    {
        _lowpass.enabled = on;
    }
}
