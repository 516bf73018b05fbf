/*
 * Provides static helpers shared across the game: screen metrics taken once from the tk2dCamera
 * named SceneController, tuning values, theme-dependent colors and sprite names chosen through
 * GameData.IsDarkTheme, small utilities, and wrappers around the ad and purchase services. The ad
 * wrappers mute music and effects and disable touch while an ad plays, then restore the saved
 * settings in the completion callback. Purchase and restore show a waiting dialog, turn ads off
 * through DisableAds when the remove-ads product is reported, and pass the success flag on to the
 * caller.
 */
using UnityEngine;
using System;
using System.Linq;

using uxLib;
using uxLib.Ads;
using uxLib.InAppPurchases;

using Alpha;

public static class Help
{
    #region static fields

    private static tk2dCamera _camera;
    public static tk2dCamera Camera
    {
        get
        {
            if (!_camera)
            {
                // First throws when no tk2dCamera named SceneController exists; the cached value
                // is rechecked with Unity's object truth test, so a destroyed camera triggers a
                // new search.
                _camera = GameObject.FindObjectsOfType<tk2dCamera>().First(_x => _x.name == "SceneController");
            }

            return _camera;
        }
    }

    /// <summary>
    /// Static initializers run once, in textual order, on first use of Help, so these metrics are
    /// snapshots and each may read only the fields above it; a field read before its initializer
    /// yields a zero vector.
    /// </summary>
    private static Vector3 _screenSize = new Vector3(Camera.nativeResolutionWidth, Camera.nativeResolutionHeight);
    public static Vector3 ScreenSize
    {
        get { return _screenSize; }
    }

    private static Vector3 _screenCenter = new Vector3(Camera.nativeResolutionWidth / 2, Camera.nativeResolutionHeight / 2);
    public static Vector3 ScreenCenter
    {
        get { return _screenCenter; }
    }

    private static Vector3 _targetScreenMax = new Vector3(Camera.ScreenExtents.xMax, Camera.ScreenExtents.yMax);
    public static Vector3 TargetScreenMax
    {
        get { return _targetScreenMax; }
    }

    private static Vector3 _targetScreenZero = new Vector3(Camera.ScreenExtents.x, Camera.ScreenExtents.y);
    public static Vector3 TargetScreenZero
    {
        get { return _targetScreenZero; }
    }

    /// <summary>
    /// Worked example: native width 640 with extents x from -40 to 680 gives TargetScreenSize.x
    /// 720, ScreenZeroPoint.x 40, TargetScreenScale.x 1.125 and TargetScreenCenter.x 280.
    /// </summary>
    private static Vector3 _targetScreenSize = TargetScreenMax - TargetScreenZero;
    public static Vector3 TargetScreenSize
    {
        get { return _targetScreenSize; }
    }

    private static Vector3 _targetScreenCenter = ScreenCenter + new Vector3(TargetScreenZero.x, 0.0f, 0.0f);
    public static Vector3 TargetScreenCenter
    {
        get { return _targetScreenCenter; }
    }

    private static Vector3 _screenZeroPoint = (TargetScreenSize - ScreenSize) * 0.5f;
    public static Vector3 ScreenZeroPoint
    {
        get { return _screenZeroPoint; }
    }

    private static Vector3 _targetScreenScale = new Vector3(TargetScreenSize.x / ScreenSize.x, TargetScreenSize.y / ScreenSize.y, 0.0f);
    public static Vector3 TargetScreenScale
    {
        get { return _targetScreenScale; }
    }

    /// <summary>
    /// The Vector3 is implicitly converted to Vector2, keeping 90 by 90.
    /// </summary>
    public static readonly Vector2 TouchAreaMinSize = new Vector3(90.0f, 90.0f);

    public static readonly float RotateTime = 0.5f;

    public static int   SECONDS_PER_HEX     = 10;
    public static int   SECONDS_PER_SKIP    = -2;
    /// <summary>
    /// Seconds added when a rewarded video is accepted after a timeout in Gameplay.GameOver.
    /// </summary>
    public static int   SECONDS_PER_VIDEO   = 20;

    private static System.Random _random = null;
    public static System.Random Random
    {
        get
        {
            // Created on first access and then reused, seeded by the default System.Random
            // constructor.
            if (_random == null)
            {
                _random = new System.Random();
            }

            return _random;
        }
    }

    #endregion

    public static float ThemeTransitionTime = 0.3f;

    public static bool IsPaused = false;

    public static int MAX_NAME_LENGTH = 7;

    /**
     * Returns background color taking into account GameData.isDarkTheme
     * */
    public static Color GetBkgColor()
    {
        return GameData.Instance.IsDarkTheme ? Palette.DarkThemeBkg : Palette.LightThemeBkg;
    }

    /// <summary>
    /// Up and down cells use separate palette entries for each theme.
    /// </summary>
    public static Color GetCellColor(bool isUp)
    {
        if (GameData.Instance.IsDarkTheme)
        {
            return isUp ? Palette.DarkThemeUpCell : Palette.DarkThemeDownCell;
        }
        else
        {
            return isUp ? Palette.LightThemeUpCell : Palette.LightThemeDownCell;
        }
    }

    public static Color GetThemeTextColor()
    {
        return GameData.Instance.IsDarkTheme ? Color.white : Color.black;
    }

    public static Color GetStrokeColor()
    {
        return GameData.Instance.IsDarkTheme ? Palette.DarkStroke : Palette.LightStroke;
    }

    public static string GetThemeSpriteName()
    {
        return GameData.Instance.IsDarkTheme ? "night_icon" : "day_icon";
    }

    /**
     * Swaps two variables through 'ref' modifier.
     * */
    public static void Swap<T>(ref T x, ref T y)
    {
        T t = y;
        y = x;
        x = t;
    }

    public static Color GetColor(FigureColor targetColor)
    {
        Color color = Color.white;
        switch (targetColor)
        {
            case FigureColor.Red:
                color = Palette.Orange;        // Red is too hard to distinguish 
                break;
            case FigureColor.Green:
                color = Palette.Green;
                break;
            case FigureColor.Blue:
                color = Palette.Blue;
                break;
            case FigureColor.Yellow:
                color = Palette.Yellow;
                break;
            case FigureColor.Magenta:
                color = Palette.Magenta;
                break;
            case FigureColor.Cyan:
                // Cyan figures are drawn with Palette.DarkBlue.
                color = Palette.DarkBlue;
                break;
            case FigureColor.Violet:
                color = Palette.Violet;
                break;
            // Unknown values fall back to white.
            default:
                color = Color.white;
                break;
        }

        return color;
    }

    public static string GetBlindSpriteName(FigureColor color)
    {
        string name = string.Empty;
        switch (color)
        {
            case FigureColor.Red:
                name = "blind_icon_6";
                break;
            case FigureColor.Green:
                name = "blind_icon_4";
                break;
            case FigureColor.Blue:
                name = "blind_icon_3";
                break;
            case FigureColor.Yellow:
                name = "blind_icon_5";
                break;
            case FigureColor.Magenta:
                name = "blind_icon_7";
                break;
            case FigureColor.Cyan:
                name = "blind_icon_1";
                break;
            case FigureColor.Violet:
                name = "blind_icon_2";
                break;
            default:
                // Unknown values share the Magenta icon name.
                name = "blind_icon_7";
                break;
        }

        return name;
    }

    public static string TrimName(string name)
    {
        // Names longer than MAX_NAME_LENGTH keep their first 7 characters plus an ellipsis, e.g.
        // abcdefghi becomes abcdefg...; name must not be null.
        return (name.Length > MAX_NAME_LENGTH) ? name.Substring(0, MAX_NAME_LENGTH) + "..." : name;
    }

    public static ActionSequence BounceAction(float minScale = 0.0f, float actionTime = 1.0f, float maxScale = 1.0f)
    {
        // Snaps to minScale in 0.1 s, then scales elastically to maxScale over actionTime, passing
        // actionTime / 3 as the ease argument, e.g. 0.333 for the default of 1 second.
        return new ActionSequence(
            new ActionScaleTo(minScale, 0.1f, Axes.All),
            new ActionEaseElasticOut(new ActionScaleTo(maxScale, actionTime, Axes.All), actionTime / 3.0f));
    }

    public static void OpenIxlariaFbPage()
    {
        Application.OpenURL(uxAssembly.Instance.IxlariaFbUrl);
    }

    public static bool HasInterstitial
    {
        // Checks the combined Interstitial and SkippableVideo flags, the same flags
        // ShowInterstitial requests.
        get { return uxAppodeal.Instance.IsLoaded(AppodealAdType.Interstitial | AppodealAdType.SkippableVideo); }
    }

    public static bool HasRewardedVideo
    {
        get { return uxAppodeal.Instance.IsLoaded(AppodealAdType.RewardedVideo); }
    }

    public static void ShowInterstitial()
    {
        // With ads disabled, touch and sound settings are left as they are.
        if (!GameData.Instance.AdsDisabled)
        {
            // temporary mute background music while displaying ad
            bool mute_bm = SoundManager.Instance.MuteMusic;
            // The current mute settings are captured so the callback restores the user's choice
            // rather than forcing sound on.
            bool mute_sfx = SoundManager.Instance.MuteSfx;
            SoundManager.Instance.MuteMusic = true;
            SoundManager.Instance.MuteSfx = true;
            // Touch stays off until the ad service invokes the completion callback.
            SceneController.Instance.TouchEnabled = false;

            uxAppodeal.Instance.ShowAd(AppodealAdType.Interstitial | AppodealAdType.SkippableVideo, (sender, args) =>
            {
                SceneController.Instance.TouchEnabled = true;
                SoundManager.Instance.MuteMusic = mute_bm;
                SoundManager.Instance.MuteSfx = mute_sfx;
            });
        }
    }

    public static void LoadCrossPromoInterstitial()
    {
        if (!GameData.Instance.AdsDisabled)
        {
            // null is passed as the callback for both cross-promo load and show.
            uxLib.Tapdaq.uxTapdaq.Instance.LoadInterstitial(null);
        }
    }

    public static void ShowCrossPromoInterstitial()
    {
        if (!GameData.Instance.AdsDisabled)
        {
            uxLib.Tapdaq.uxTapdaq.Instance.ShowInterstitial(null);
        }
    }

    public static void ShowBanner()
    {
        if (!GameData.Instance.AdsDisabled)
            uxAppodeal.Instance.ShowBanner(AppodealBannerAnchor.Bottom);
    }

    public static void DisableAds()
    {
        // Repeated calls return early, so the banner is hidden and the panel changed once per
        // disabled state.
        if (GameData.Instance.AdsDisabled)
        {
            return;
        }

        GameData.Instance.AdsDisabled = true;

        uxAppodeal.Instance.HideBanner();
        // Gameplay.Instance is null outside a gameplay scene, and then only the flag and the
        // banner change.
        if (Gameplay.Instance != null && Gameplay.Instance.CurLevel != null)
        {
            Gameplay.Instance.CurLevel.PutDownFigurePanel();
        }
    }

    public static void RemoveAdsBtnPressed(Action<bool> callback)
    {
      WaitingDialog dlg = WaitingDialog.Create(null);
      // The waiting dialog stays up until SetDialogResult is called from the purchase callback.
      SceneController.Instance.DialogsPool.ShowDialogImmediate(dlg);
      uxIapManager.Instance.PurchaseProduct(uxAssembly.Instance.IAP_RemoveAds, (object sndr, IapEventArgs args) =>
      {
          if (args.IsSucceeded)
          {
              // Ads are turned off only if the result lists the remove-ads product id; the dialog
              // still gets a Positive result when the id is absent.
              if (args.FindProduct(uxAssembly.Instance.IAP_RemoveAds.Id) != null)
              {
                  DisableAds();
              }

              dlg.SetDialogResult(DialogResult.Positive);
          }
          else
          {
              dlg.SetDialogResult(DialogResult.Negative);
          }

          // The callback receives the overall success flag, not whether the product was found.
          if (callback != null)
          {
              callback(args.IsSucceeded);
          }
      });
    }

    public static void RestorePurchaseBtnPressed(Action<bool> callback)
    {
      WaitingDialog dlg = WaitingDialog.Create(null);
      SceneController.Instance.DialogsPool.ShowDialogImmediate(dlg);
      // Same flow as RemoveAdsBtnPressed, driven by restoring earlier purchases instead of buying.
      uxIapManager.Instance.RestorePurchases((object sndr, IapEventArgs args) =>
      {
          if (args.IsSucceeded)
          {
              if (args.FindProduct(uxAssembly.Instance.IAP_RemoveAds.Id) != null)
              {
                  DisableAds();
              }

              dlg.SetDialogResult(DialogResult.Positive);
          }
          else
          {
              dlg.SetDialogResult(DialogResult.Negative);
          }

          if (callback != null)
          {
              callback(args.IsSucceeded);
          }
      });
    }

    public static void ShowRewardedVideo(Action<bool> callback)
    {
        // Without a loaded video the callback gets false at once, and sound and touch are left
        // untouched.
        if (!HasRewardedVideo)
        {
            if (callback != null)
            {
                callback(false);
            }

            return;
        }

        // temporary mute background music while displaying ad
        bool mute_bm = SoundManager.Instance.MuteMusic;
        bool mute_sfx = SoundManager.Instance.MuteSfx;
        SoundManager.Instance.MuteMusic = true;
        SoundManager.Instance.MuteSfx = true;
        SceneController.Instance.TouchEnabled = false;

        uxAppodeal.Instance.ShowAd(AppodealAdType.RewardedVideo, (AppodealAdType sender, uxAppodealResult args) =>
        {
            SceneController.Instance.TouchEnabled = true;
            SoundManager.Instance.MuteMusic = mute_bm;
            SoundManager.Instance.MuteSfx = mute_sfx;

            if (callback != null)
            {
                // Passes the watched flag; VideoOfferButton maps true to Accepted and false to
                // Timeout.
                callback(args.Watched);
            }
        });
    }
}
