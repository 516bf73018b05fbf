/*
 * Builds a pink video-icon button that plays a rewarded ad and reports the outcome through the
 * GameOffer events. It starts locked, with a waiting indicator in place of the icon, and a
 * coroutine started in Start checks every second, unlocking while a rewarded video is loaded and
 * relocking when none is. Pressing it pauses the offer through OnBeforeAccepting, shows the ad and
 * turns the watched flag into an Accepted or Timeout result.
 */
using Alpha;
using UnityEngine;
using System;
using System.Collections;
using uxLib;
using uxLib.Ads;
using uxLib.InAppPurchases;
using uxLib.Tapdaq;

public class VideoOfferButton : GameOffer
{
    private KSlicedIconButton _button;
    private UIWaitingIndicator _indicator;
    protected Vector2 _btnSize;

    public static VideoOfferButton Create(Vector2 size)
    {
        VideoOfferButton button = new GameObject("VideoOfferButton").AddComponent<VideoOfferButton>();
        // _btnSize must be set before Load reads it; AddComponent has already run Awake, so
        // _button exists.
        button._btnSize = size;
        button.Load();
        return button;
    }

    public VideoOfferButton()
    {
    }

    public KSlicedIconButton Button { get { return _button; } }

    protected override void Awake()
    {
        base.Awake();
        _button = gameObject.AddComponent<KSlicedIconButton>();
    }

    public override void Load()
    {
        base.Load();
        _button.Load(_btnSize, Palette.PinkUI, OfferAtlas, "video-icon");
        _button.Layer = Dialog.LAYER;

        _button.OnPressed += (object sender, EventArgs args) =>
        {
            ShowAd();
        };

        LockInterface();
    }

    protected override void Start()
    {
        base.Start();

        StartCoroutine(CheckForAdsRoutine());
    }

    protected override void LockInterface()
    {
        // An existing indicator means the button is already locked, so the repeated checks create
        // no duplicates.
        if (_indicator != null)
        {
            return;
        }

        _button.State = KButton.States.Disabled;
        _button.Icon.gameObject.SetActive(false);
        _indicator = new GameObject("Waiting").AddComponent<UIWaitingIndicator>();
        _indicator.LayerId = Layer;
        _indicator.transform.parent = _button.transform;
        // Placed 8 units below the button center at z -0.1.
        _indicator.transform.localPosition = new Vector3(0, -8, -0.1f);
        _indicator.transform.localScale = new Vector3(1, 1, 1);
        _indicator.Color = Color.white;
    }

    protected override void UnlockInterface()
    {
        if (_indicator == null)
        {
            return;
        }

        _button.State = KButton.States.Normal;
        // Destroying the indicator and clearing the field lets the next LockInterface build a new
        // one.
        Destroy(_indicator.gameObject);
        _indicator = null;
        _button.Icon.gameObject.SetActive(true);
    }


    private void CheckForAds()
    {
        if (!Help.HasRewardedVideo)
        {
            LockInterface();
        }
        else
        {
            UnlockInterface();
        }
    }

    private IEnumerator CheckForAdsRoutine()
    {
        while(true)
        {
            yield return new WaitForSeconds(1);
            CheckForAds();
        }
    }

    private void ShowAd()
    {
        _inProgress = true;
        OnBeforeAccepting();
        Help.ShowRewardedVideo((bool success) =>
            {
                _inProgress = false;
                // An unwatched video reports Timeout, which leaves the interface locked in
                // GameOffer; CheckForAds then unlocks it again if another video is loaded.
                OnOfferResult(success ? GameOfferResultCode.Accepted : GameOfferResultCode.Timeout);
                CheckForAds();
            });
    }

    public override Vector2 Size 
    { 
        get 
        { 
            return _button.Size; 
        } 

        set
        {
            _button.Size = value;
        }
    }
}
