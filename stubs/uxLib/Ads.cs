// Stand-in for uxLib's Appodeal ads module (namespace uxLib.Ads): ads are always loaded, showing one
// prints it and calls back at once (a rewarded video counts as watched); a banner shown raises
// BannerShown.
using System;

namespace uxLib.Ads
{
    [Flags]
    public enum AppodealAdType
    {
        Interstitial = 1,
        SkippableVideo = 2,
        RewardedVideo = 4,
    }

    public enum AppodealBannerAnchor
    {
        Bottom,
    }

    /// <summary>How an ad ended.</summary>
    public class uxAppodealResult
    {
        /// <summary>True when a rewarded video was watched to the end.</summary>
        public bool Watched { get; private set; }

        internal uxAppodealResult(bool watched)
        {
            Watched = watched;
        }
    }

    public class uxAppodealSettings
    {
    }

    public class uxAppodeal
    {
        private static readonly uxAppodeal _instance = new uxAppodeal();

        public static uxAppodeal Instance
        {
            get { return _instance; }
        }

        /// <summary>Raised when a banner is displayed.</summary>
        public event Action BannerShown;

        /// <summary>Every ad type is always ready.</summary>
        public bool IsLoaded(AppodealAdType type)
        {
            return true;
        }

        /// <summary>Shows the ad and calls back when it closes, which is at once.</summary>
        public void ShowAd(AppodealAdType type, Action<AppodealAdType, uxAppodealResult> callback)
        {
            Console.WriteLine("[ads] shown {0}", type);
            if (callback != null)
                callback(type, new uxAppodealResult((type & AppodealAdType.RewardedVideo) != 0));
        }

        public void ShowBanner(AppodealBannerAnchor anchor)
        {
            Console.WriteLine("[ads] banner shown at {0}", anchor);
            if (BannerShown != null)
                BannerShown();
        }

        public void HideBanner()
        {
            Console.WriteLine("[ads] banner hidden");
        }
    }
}
