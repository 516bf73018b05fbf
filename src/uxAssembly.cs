using uxLib.Assemblies;
using uxLib.Ads;
using uxLib.Facebook;
using uxLib.GameCenter;
using uxLib.InAppPurchases;
using uxLib.Tapdaq;

public class uxAssembly : uxAssemblyBase
{
    /// <summary>
    /// Чит мод
    /// </summary>
    public bool CheatMode = false;

    /// <summary>
    /// Настройки Appodeal
    /// </summary>
    public uxAppodealSettings Appodeal = new uxAppodealSettings();

    /// <summary>
    /// Настройки Facebook
    /// </summary>
    public uxFacebookSettings Facebook = new uxFacebookSettings();

    /// <summary>
    /// Настройки GameCenter
    /// </summary>
    public uxGameCenterSettings GameCenter = new uxGameCenterSettings();

    /// <summary>
    /// Настройки InAppPurchases
    /// </summary>
    public uxInAppPurchasesSettings InAppPurchases = new uxInAppPurchasesSettings();

    /// <summary>
    /// Настройки Tapdaq
    /// </summary>
    public uxTapdaqSettings Tapdaq = new uxTapdaqSettings();

    /// <summary>
    /// Id лидерборда Hexagons!
    /// </summary>
    public string LeaderboardID_Hexagons { get { return "YOUR_LEADERBOARD_ID"; } }

    private uxIapProduct _iapRemoveAds = null;

    /// <summary>
    /// Продукт In App Purchase - Отключение показа рекламы 
    /// </summary>
    public uxIapProduct IAP_RemoveAds
    {
        get
        {
            if (_iapRemoveAds == null)
            {
                // Created on first access from the bundle id, e.g. "com.example.game" gives
                // "com.example.game.iap.noads"; it is a non-consumable purchase.
                _iapRemoveAds = new uxIapProduct(BundleId + ".iap.noads", uxIapProductType.NotConsumable);
            }

            return _iapRemoveAds;
        }
    }

    /// <summary>
    /// Ixlaria url facebook
    /// </summary>
    public string IxlariaFbUrl
    {
        get
        {
            return "https://www.facebook.com/ixlaria";
        }
    }

    /// <summary>
    /// Получить http Url приложения по его id
    /// </summary>
    /// <param name="appId">Id приложения</param>
    /// <returns>Http Url приложения по его id</returns>
    public string GetApplicationHttpUrl(string appId = null)
    {
        // A null or empty id falls back to this app's bundle id; the same rule applies to the two
        // URL methods below.
        if (string.IsNullOrEmpty(appId))
        {
            appId = Instance.BundleId;
        }

        return string.Format("http://play.google.com/store/apps/details?id={0}", appId);
    }

    /// <summary>
    /// Получить url магазина приложения по его id
    /// </summary>
    /// <param name="appId">Id приложения</param>
    /// <returns>Url магазина приложения по его id</returns>
    public string GetApplicationStoreUrl(string appId = null)
    {
        if (string.IsNullOrEmpty(appId))
        {
            appId = Instance.BundleId;
        }

        return string.Format("market://details?id={0}", appId);
    }

    /// <summary>
    /// Получить Url для оценки игра в магазине cо страницей комментариев по её id
    /// </summary>
    /// <param name="appId">Id приложения</param>
    /// <returns>Url для оценки игра в магазине cо страницей комментариев по её id</returns>
    public string GetRateAndReviewUrl(string appId = null)
    {
        if (string.IsNullOrEmpty(appId))
        {
            appId = Instance.BundleId;
        }

        return string.Format("market://details?id={0}", appId);
    }

    #region Синглтон Assemblies

    /// <summary>
    /// Получить экземпляр сборки
    /// </summary>
    public static new uxAssembly Instance
    {
        get
        {
            // Every platform accessor below casts the same base instance, so each one works only
            // when the running assembly is of that type; a wrong cast throws InvalidCastException.
            return (uxAssembly)uxAssemblyBase.Instance;
        }
    }

    /// <summary>
    /// Получить экземпляр класса для iOS
    /// </summary>
    public static uxIosAssembly Ios
    {
        get
        {
            return (uxIosAssembly)uxAssemblyBase.Instance;
        }
    }

    /// <summary>
    /// Получить экземпляр класса для Android
    /// </summary>
    public static uxAndroidAssembly Android
    {
        get
        {
            return (uxAndroidAssembly)uxAssemblyBase.Instance;
        }
    }

    /// <summary>
    /// Получить экземпляр класса для Google Play
    /// </summary>
    public static uxGooglePlayAssembly GooglePlay
    {
        get
        {
            return (uxGooglePlayAssembly)uxAssemblyBase.Instance;
        }
    }

    /// <summary>
    /// Получить экземпляр класса для Amazon
    /// </summary>
    public static uxAmazonAssembly Amazon
    {
        get
        {
            return (uxAmazonAssembly)uxAssemblyBase.Instance;
        }
    }

    /// <summary>
    /// Получить экземпляр класса для Windows Phone
    /// </summary>
    public static uxUwpAssembly WindowsPhoneAssembly
    {
        get
        {
            return (uxUwpAssembly)uxAssemblyBase.Instance;
        }
    }

    #endregion
}
