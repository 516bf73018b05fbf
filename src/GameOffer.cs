/*
 * Runs a timed offer shown in the UI: a countdown set through OfferTime runs down each frame in
 * Update, raising Timer whenever its whole-second value changes and a Timeout result when it
 * reaches zero. Subclasses begin acceptance with OnBeforeAccepting, which disables touch, locks
 * their interface and pauses the countdown. They finish with OnOfferResult, which restores touch,
 * resumes the timer and passes the result code to OfferResult listeners. LockInterface,
 * UnlockInterface and UpdateView are empty hooks for subclasses to fill.
 */
using Alpha;
using UnityEngine;
using System;

public enum GameOfferResultCode
{
    Cancelled,
    Accepted,
    Timeout,
}

public delegate void GameOfferResultDelegate(object sender, GameOfferResultCode result);

public delegate void GameOfferTimerDelegate(object sender, float seconds);

public abstract class GameOffer : KGUI
{
    public static string OfferAtlas = "Atlases/UI Data/UI";

    public static bool IsAllForFree { get { return uxAssembly.Instance.CheatMode; } }

    public event EventHandler BeforeAccepting;

    public event GameOfferResultDelegate OfferResult;

    public event GameOfferTimerDelegate Timer;

    /// <summary>
    /// The Vector3 is implicitly converted to Vector2, dropping z, so callers get 100 by 50.
    /// </summary>
    protected static UnityEngine.Vector2 OfferDefaultSize { get { return new UnityEngine.Vector3(100.0f, 50.0f); } }

    /// <summary>
    /// Shared by all offers and set once by the first Awake: hours, then minutes and seconds padded
    /// to two digits, e.g. arguments 1, 2 and 5 give 1:02:05.
    /// </summary>
    protected static string _timeLeftFormat;
    public static string TimeLeftFormat { get { return _timeLeftFormat; } }

    private float _offerTime;
    private int _offerITime;
    protected bool _offerTimerPaused;
    protected bool _inProgress;

    public bool IsInProgress { get { return _inProgress; } }

    public float OfferTime 
    { 
        get 
        {
            return _offerTime;
        }
        
        set
        {
            _offerTime = value;
            if (_offerTime < 0.0f)
            {
                _offerTime = 0.0f;
            }

            // Starting one above the truncated value makes the next Update tick raise Timer, e.g.
            // 5.5 stores 6, and the next frame at about 5.48 truncates to 5 and fires Timer(5).
            _offerITime = 1 + (int)_offerTime;
            UpdateView();
        }
    }

    protected virtual void Awake()
    {
        if (_timeLeftFormat == null)
        {
            _timeLeftFormat = "{0}:{1:00}:{2:00}";
        }
    }

    protected virtual void Update()
    {
        if (!_offerTimerPaused && _offerTime > 0.0f)
        {
            _offerTime -= UnityEngine.Time.deltaTime;
            if (_offerTime <= 0.0f)
            {
                // Clamping to zero makes the outer condition false from now on, so Timeout is
                // raised once.
                _offerTime = 0.0f;
                OnOfferResult(GameOfferResultCode.Timeout);
            }
            else
            if (_offerITime != (int)_offerTime)
            {
                _offerITime = (int)_offerTime;
                OnOfferTimer(_offerITime);
            }
        }
    }

    protected virtual void OnBeforeAccepting()
    {
        SceneController.Instance.TouchEnabled = false;
        LockInterface();
        _offerTimerPaused = true;
        if (BeforeAccepting != null)
        {
            BeforeAccepting(this, null);
        }
    }

    protected virtual void OnOfferResult(GameOfferResultCode result)
    {
        SceneController.Instance.TouchEnabled = true;
        _offerTimerPaused = false;
        // Accepted clears the countdown so no later Timeout follows; a Timeout result keeps the
        // interface locked because UnlockInterface is skipped.
        if (result == GameOfferResultCode.Accepted)
        {
            _offerITime = 0;
            _offerTime = 0.0f;
        }

        if (result != GameOfferResultCode.Timeout)
        {
            UnlockInterface();
        }

        if (OfferResult != null)
        {
            OfferResult(this, result);
        }
    }

    protected virtual void OnOfferTimer(float seconds)
    {
        if (Timer != null)
        {
            Timer(this, seconds);
        }
    }

    protected virtual void LockInterface()
    {

    }

    protected virtual void UnlockInterface()
    {

    }

    protected virtual void UpdateView()
    {
    }
}
