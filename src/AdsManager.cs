/*
 * Keeps ad configuration and one provider adapter per ad network, and picks which network shows
 * banner, fullscreen and rewarded ads for a game location. StartSession downloads the
 * configuration from a server in a coroutine (or falls back to a built-in XML document), and
 * ParseAdsConfiguration turns it into per-type lists, weight ranges and provider instances. Only
 * after that does the session count as started, and the Show and Preload methods do nothing but
 * call StartSession until then. Fullscreen and rewarded ads are first chosen by a weighted random
 * draw, then by an ordered backup list. Provider events are caught by private handlers that update
 * state and re-raise them as the public static events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Mmedia.Ads;
using UnityEngine;


// provides outside functionality to Ad Networks

public static class AdsManager {
    /// <summary>
    /// Each of these events re-raises the matching event of a provider, subscribed once per network
    /// in ParseAdsConfiguration. BannerAdDisplayed also carries the pivot and a screen position
    /// computed in OnBannerAdDisplayed.
    /// </summary>
    public static event Action FullscreenAdDismissed;
    public static event Action FullscreenAdDisplayed;
    public static event Action<AdPivot, Vector2> BannerAdDisplayed;
    public static event Action BannerAdHide;
    public static event Action FailedToLoadBanner;
    // Raised when a rewarded ad was watched to its end, so the reward can be granted.
    public static event Action RewardedAdCompleted;

    /// <summary>
    /// Lists of configs for each ad type. ParseAdsConfiguration stores each list sorted by weight,
    /// highest first. Types missing from a later configuration keep their earlier list.
    /// </summary>
    private static readonly Dictionary<AdsTypes, List<AdConfig>> AdConfigs = new Dictionary<AdsTypes, List<AdConfig>>();
    /// <summary>
    /// One adapter per network, shared by all ad types of that network. Entries come only from
    /// ParseAdsConfiguration and may be null for an unknown network, which is why most loops skip
    /// null values.
    /// </summary>
    private static readonly Dictionary<AdProvider, AbstractAdsProvider> AdsProviders = new Dictionary<AdProvider, AbstractAdsProvider>();
    private static bool _isSessionStarted;

    /// <summary>
    /// Set by ShowFullscreenAdWhenCached when nothing is cached yet. OnReceivedInterstitialAd reads
    /// it with the location below to show the ad later. A direct ShowFullscreenAd call clears it.
    /// </summary>
    private static bool _doShowFullscreenAdWhenCached;
    private static LocationType _locationAwaitingWhenCached = LocationType.Balance;

    /// <summary>
    /// Only overwritten by a ReloadOnFail attribute on a MainMenu location in the configuration.
    /// </summary>
    private static int _reloadOnFailTimeout = 60; //in seconds

    /// <summary>
    /// The placement of the last banner request. GetBannerSizeInPx uses it when called with None,
    /// and OnBannerAdDisplayed uses it to compute the reported position.
    /// </summary>
    private static AdBannerType _lastType = AdBannerType.UniversalBanner320X50;
    private static AdPivot _lastAdPivot;
    private static int _lastHorizontalOffset;
    private static int _lastVerticalOffset;

    public static bool IsConfigAvailable { get; private set; }
    /// <summary>
    /// True as soon as any ad type was parsed, even if that type has no usable provider.
    /// </summary>
    public static bool IsConfigValid { get { return AdConfigs.Count > 0; } }

    public static int ReloadOnFailTimeout {
        get { return _reloadOnFailTimeout; }
        private set { _reloadOnFailTimeout = value; }
    }

    public static bool IsDisplayingFullscreenAds { get; private set; }

    /// <summary>
    /// Sum of the weight slices per type, rebuilt in ParseAdsConfiguration. A total of zero makes
    /// GetActiveNetwork return null, so only the backup order is used.
    /// </summary>
    public static Dictionary<AdsTypes, int> AdTotalWeights { get; set; }

    // Values set from the server
    static AdsManager() {
        // Every type starts at zero so the dictionary lookups in GetActiveNetwork find a key
        // before any configuration has been parsed.
        AdTotalWeights = new Dictionary<AdsTypes, int>() {
            { AdsTypes.Banner, 0 },
            { AdsTypes.Full, 0 },
            { AdsTypes.Rewarded, 0 },
        };
    }


    //Use StartSession to extend another play-session by fetching latest configuration for ads
    public static void StartSession(bool isTestMode) {
        if (_isSessionStarted) {
            return;
        }

        // Offline calls return silently. The Show methods that called this have already given up,
        // and they must be called again later.
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            return;
        }

        // A static class cannot run a coroutine itself, so the download runs on the Immortal
        // instance.
        Immortal.Instance.StartCoroutine(StartSessionCoroutine());
    }

    private static bool _isConfigurationDownloading;

    private static IEnumerator StartSessionCoroutine() {
        // Guards against overlapping downloads. The flag is cleared once the download has ended, so
        // a session started again after EndSession downloads the configuration anew.
        if (_isConfigurationDownloading) {
            yield break;
        }

        _isConfigurationDownloading = true;
        yield return Immortal.Instance.StartCoroutine(DownloadAdsConfiguration());
        _isConfigurationDownloading = false;

        if (!IsConfigAvailable) {
            yield break;
        }

        // Providers exist only for networks the parse registered, so this starts exactly those
        // networks.
        foreach (AdProvider adProvider in AdsProviders.Keys) {
            if (AdsProviders[adProvider] == null) {
                continue;
            }
            AdsProviders[adProvider].StartSession(Debug.isDebugBuild);
        }
        // The flag must be set before PreloadFullscreenAd, which otherwise would just call
        // StartSession again and return.
        _isSessionStarted = true;
        PreloadFullscreenAd();
    }

  
    public static void EndSession() {
        foreach (AdProvider adProvider in AdsProviders.Keys) {
            if (AdsProviders[adProvider] == null) {
                continue;
            }
            AdsProviders[adProvider].EndSession();
        }
        _isSessionStarted = false;
    }


    // returns an md5 hex string of the text
    private static string GenerateMD5(string text) {
        // X2 writes two uppercase hex digits per byte, so the result has 32 characters for MD5.
        MD5 md5 = MD5.Create();
        byte[] data = Encoding.UTF8.GetBytes(text);
        byte[] hash = md5.ComputeHash(data);

        // Create a new Stringbuilder to collect the bytes
        // and create a string.
        StringBuilder sBuilder = new StringBuilder();

        // Loop through each byte of the hashed data 
        // and format each one as a hexadecimal string.
        for (int i = 0; i < hash.Length; i++) {
            sBuilder.Append(hash[i].ToString("X2"));
        }
        return sBuilder.ToString();
    }

    // returns a sha1 hex string of the text
    private static string GenerateSHA1(string text) {
        // The same hex formatting as GenerateMD5, giving 40 characters for the 20-byte SHA1 hash.
        SHA1 sha1 = SHA1.Create();
        byte[] data = Encoding.UTF8.GetBytes(text);
        byte[] hash = sha1.ComputeHash(data);

        // Create a new Stringbuilder to collect the bytes
        // and create a string.
        StringBuilder sBuilder = new StringBuilder();

        // Loop through each byte of the hashed data 
        // and format each one as a hexadecimal string.
        for (int i = 0; i < hash.Length; i++) {
            sBuilder.Append(hash[i].ToString("X2"));
        }
        return sBuilder.ToString();
    }

    public static AdConfig GetConfigByLocation(LocationType locationType, AdsTypes adsType = AdsTypes.Banner) {
        AdConfig config = null;
        List<AdConfig> configs;
        // Returns null while the configuration or session is not ready, or when the ad type has no
        // list.
        if (IsConfigAvailable && _isSessionStarted && AdConfigs.TryGetValue(adsType, out configs)) {
            // Sorts the stored list in place on every call, highest weight first.
            configs.Sort(new AdConfigComparer<AdConfig>());

            foreach (AdConfig adConfig in configs) {
                if (!AdsProviders.ContainsKey(adConfig.AdNetworkName)) {
                    continue;
                }

                // Check if Network Isn't Disabled
                bool isEnabled = true;

                // Only the first location of the requested type decides. The loop breaks after it.
                // A config with no location of that type stays enabled.
                foreach (Location configLocation in adConfig.Locations.Where(l => l.LocationType == locationType)) {
                    if (!configLocation.Enabled) {
                        isEnabled = false;
                    }
                    break;
                }
                if (!isEnabled) {
                    continue;
                }

                // Only a network whose banner is already loaded is chosen, so a higher-weighted
                // network that is not ready is passed over for the next one.
                if (!AdsProviders[adConfig.AdNetworkName].IsBannerAdsReady) {
                    continue;
                }
                
                config = adConfig;
                break;
            }
        }
        return config;
    }

    public static void RemoveAds() {
        HideAllBannerAds();
    }

    public static void HideAllBannerAds() {
        if (!IsConfigAvailable || !_isSessionStarted) {
            return;
        }
        Debug.Log("AdsManager - HideAllBannerAds");
        foreach (AdProvider adProvider in AdsProviders.Keys) {
            if (AdsProviders[adProvider] == null) {
                continue;
            }
            AdsProviders[adProvider].HideBannerAds(false);
        }
    }

    public static bool ShowBannerAd(LocationType locationType = LocationType.Balance) {
        if (!IsConfigAvailable || !_isSessionStarted) {
            StartSession(Debug.isDebugBuild);
            return false;
        }

        // A missing banner type returns false without trying to start anything, since the session
        // is already up.
        if (!AdConfigs.ContainsKey(AdsTypes.Banner)) {
            return false;
        }

        AdConfig config = GetConfigByLocation(locationType, AdsTypes.Banner);
        if (config == null) {
            return false;
        }

        // These defaults apply when the chosen config has no enabled location for the request.
        _lastAdPivot = AdPivot.TopCentered;
        _lastType = AdBannerType.UniversalBanner320X50;
        _lastHorizontalOffset = 0;
        _lastVerticalOffset = 0;
        int bannerRefreshFrequency = 120;

        // Balance takes the first enabled location of any type. Other types need an enabled
        // location of exactly that type.
        Location loc = locationType == LocationType.Balance ? config.Locations.FirstOrDefault(l => l.Enabled) : config.Locations.FirstOrDefault(l => l.LocationType == locationType && l.Enabled);

        if (loc != null && loc.Enabled == true) {
            // X and Y are percentages of the screen. For example, on a 1080-pixel-wide screen X =
            // 10 gives Mathf.FloorToInt(108.0) = 108 pixels.
            _lastHorizontalOffset = Mathf.FloorToInt(Screen.width * loc.X / 100f);
            _lastVerticalOffset = Mathf.FloorToInt(Screen.height * loc.Y / 100f);
            _lastType = loc.BannerType;
            _lastAdPivot = loc.AdPivot;
            bannerRefreshFrequency = loc.RefreshFrequency;
        }

        AdsProviders[config.AdNetworkName].ShowBannerAd(_lastType, _lastAdPivot, _lastHorizontalOffset, _lastVerticalOffset, bannerRefreshFrequency);
        return true;
    }

    /// <summary>
    /// Unlike the other overload, this one takes the network from the given config without checking
    /// its location or readiness, and stores the placement for later size and position queries.
    /// </summary>
    public static void ShowBannerAd(AdConfig adConfig, AdPivot adPivot, AdBannerType type, int horizontalOffset, int verticalOffset, int refreshFrequency) {
        if (!IsConfigAvailable || !_isSessionStarted) {
            StartSession(Debug.isDebugBuild);
            return;
        }

        if (!AdConfigs.ContainsKey(AdsTypes.Banner)) {
            return;
        }

        _lastType = type;
        _lastAdPivot = adPivot;
        _lastHorizontalOffset = horizontalOffset;
        _lastVerticalOffset = verticalOffset;

        AdsProviders[adConfig.AdNetworkName].ShowBannerAd(_lastType, _lastAdPivot, _lastHorizontalOffset, _lastVerticalOffset, refreshFrequency);
    }

    public static bool CanFit(AdBannerType type, Vector2i maxSize) {
        Vector2i bannerSize = GetBannerSizeInPx(type);

        // Fits when both dimensions are at most the maximum, equality included. X is the width and
        // Z the height.
        return !(maxSize.X < bannerSize.X || maxSize.Z < bannerSize.Z);
    }

    public static Vector2i GetBannerSizeInPx(AdBannerType type = AdBannerType.None) {
        if (type == AdBannerType.None) {
            // With None, the size is that of the last banner requested, which starts as the 320×50
            // universal banner.
            type = _lastType;
        }

        Vector2i size;
        switch (type) {
            case AdBannerType.UniversalBanner320X50:
                size = new Vector2i(320, 50);
                break;
            case AdBannerType.TabletsIABMRect300x250:
                size = new Vector2i(300, 250);
                break;
            case AdBannerType.TabletsIABBanner468x60:
                size = new Vector2i(468, 60);
                break;
            case AdBannerType.TabletsIABLeaderBoard728x90:
                size = new Vector2i(728, 90);
                break;
            case AdBannerType.TabletsIABSkyScraper120x600:
                size = new Vector2i(120, 600);
                break;
            default:
                throw new ArgumentOutOfRangeException("type");
        }

        // The nominal size is scaled by GetBannerScale and truncated. For example, with a scale of
        // 2.5 the 320×50 banner becomes 800×125 pixels.
        Vector2i sizeInPx = GetBannerSixeInPx(size);        //doubling the size of banner if much dpi
        return sizeInPx;
    }

    private static Vector2i GetBannerSixeInPx(Vector2i bannerSize) {
        return new Vector2i((int)(bannerSize.X * GetBannerScale()), (int)(bannerSize.Z * GetBannerScale()));
    }

    //make banner 2x if much dpi
    private static float GetBannerScale() {
        // Snaps the display scale to half steps. The result is the rounded scale plus 0.5 when the
        // raw scale lies a whole quarter or more away from it, with the sign kept. A scale already
        // whole stays unchanged, and 1.5 stays 1.5.
        float scale = DisplayMetricsUtil.GetScale();              
        int roundedScale = MathUtils.RoundToInt(scale);                                      
        float residue = (scale - roundedScale) / 0.25f;                                             
        // The cast truncates toward zero, so a residue between -1 and 1, such as 0.8, gives a sign
        // of 0 and the rounded scale is returned as is.
        return roundedScale + Math.Sign((int)residue) * 0.5f;
    }

    public static int GetBannerWidthInPx(AdBannerType type = AdBannerType.None) {
        return GetBannerSizeInPx(type).X;
    }

    public static int GetBannerHeightInPx(AdBannerType type = AdBannerType.None) {
        return GetBannerSizeInPx(type).Z;
    }

    private static bool IsAnyFullscreenAdCached() {
        // Counts any registered provider, whatever ad types or locations its configs have.
        return AdsProviders.Keys.Any(adsProvider => AdsProviders[adsProvider].IsFullscreenAdsReady);
    }

    public static bool IsFullscreenAdCachedForLocation(LocationType location = LocationType.Balance) {
        if (!AdConfigs.ContainsKey(AdsTypes.Full)) {
            return false;
        }

        // Balance accepts any cached provider, without checking locations.
        if (location == LocationType.Balance) {
            return IsAnyFullscreenAdCached();
        }

        // A provider counts only if it is ready and has a fullscreen config with an enabled
        // location of this type. Unlike the backup list in ShowFullscreenAd, a config with no
        // locations does not count here.
        bool result = AdsProviders.Keys.Any(key => AdsProviders[key].IsFullscreenAdsReady && AdConfigs[AdsTypes.Full].Any(adConfig => adConfig.Locations.Any(l => l.LocationType == location && l.Enabled && adConfig.AdNetworkName == key)));
        Debug.Log("AdsManager - FullscreenAdCached For '" + location + "' Location: " + result);
        return result;
    }

    //Use ShowFullscreenAd to show fullscreen ads for a specific location
    public static void ShowFullscreenAd(LocationType location) {
        // Cleared first, so a direct call cancels a show still waiting from
        // ShowFullscreenAdWhenCached.
        _doShowFullscreenAdWhenCached = false;

        Debug.Log("AdsManager - FullscreenAdCached _isSessionStarted: " + _isSessionStarted + " _isSessionStarted: " + IsConfigAvailable + " AdConfigs.ContainsKey(AdsTypes.Full): " + AdConfigs.ContainsKey(AdsTypes.Full));
        if (!IsConfigAvailable || !_isSessionStarted) {
            // Nothing is shown on this call. The caller has to try again once the session has
            // started.
            StartSession(Debug.isDebugBuild);
            return;
        }

        if (!AdConfigs.ContainsKey(AdsTypes.Full)) {
            return;
        }

        if (DisplayWeightedRandomFullscreenAd(AdsTypes.Full, location)) {
            return;
        }

        // region Backup plan displaying in order...
        List<AdConfig> adConfigs = AdConfigs[AdsTypes.Full].Where(a => a.Locations.Any(l => l.LocationType == location && l.Enabled) || a.Locations.Count == 0).OrderBy(ad => ad.Weight).Reverse().ToList();
        adConfigs.Sort(new AdConfigComparer<AdConfig>());
        Debug.Log("AdsManager - Showing Fullscreen Ad");
        foreach (AdConfig adConfig in adConfigs) {
            if (!AdsProviders.ContainsKey(adConfig.AdNetworkName)) {
                continue;
            }

            // The first ready network shows the ad. Each network passed over before it is asked to
            // preload, so a later call may find it ready.
            if (AdsProviders[adConfig.AdNetworkName].IsFullscreenAdsReady) {
                AdsProviders[adConfig.AdNetworkName].DisplayFullscreenAds();
                break;
            }

            AdsProviders[adConfig.AdNetworkName].PreloadFullscreenAds();
        }
        // endregion
    }

    /// <summary>
    /// Picks a network for a type by weight. It returns null when the type has no weight or the
    /// picked network is not enabled at the location, so callers fall back to the ordered backup list.
    /// </summary>
    private static AdProvider? GetActiveNetwork(AdsTypes type, LocationType? location) {
        if (AdTotalWeights[type] <= 0) {
            return null;
        }
        // A new Random seeded from the clock on each call. Next excludes its upper bound, so the
        // draw runs from 1 to total minus 1, for example 1 to 101 for a total of 102.
        System.Random random = new System.Random();
        int randomWeight = random.Next(1, AdTotalWeights[type]);

        foreach (AdConfig adConfig in AdConfigs[type]) {
            // A draw of 30 with slices (0,50] and (51,101] falls into the first config's slice.
            if (randomWeight > adConfig.Start && randomWeight <= adConfig.End) {
                // The same rule as the backup order: enabled at the location, or placed nowhere.
                if (location != null && !adConfig.Locations.Any(l => l.LocationType == location && l.Enabled) && adConfig.Locations.Count != 0) {
                    return null;
                }
                return adConfig.AdNetworkName;
            }
        }
        return null;
    }

    private static bool DisplayWeightedRandomFullscreenAd(AdsTypes type = AdsTypes.Full, LocationType? location = null) {
        AdProvider? adnetwork = GetActiveNetwork(type, location);
        if (adnetwork == null) {
            Debug.Log("GetActiveNetwork(AdsTypes.Full) returned null ");
            return false;
        }
        // adnetwork was checked for null above, so the cast only unwraps it.
        AdProvider networkName = (AdProvider)adnetwork;
        Debug.Log("DisplayWeightedRandomFullscreenAd networkName: " + networkName);
        if (!AdsProviders.ContainsKey(networkName)) {
            Debug.Log("AdsProviders.ContainsKey(networkName): " + AdsProviders.ContainsKey(networkName));
            return false;
        }
        // Rewarded ads are shown without a preload afterwards. Fullscreen ads below are preloaded
        // again right after being displayed.
        if (type == AdsTypes.Rewarded) {
            if (!AdsProviders[networkName].IsRewardedAdsReady) {
                return false;
            }
            AdsProviders[networkName].DisplayRewardedAds();
            return true;
        }
        if (!AdsProviders[networkName].IsFullscreenAdsReady) {
            return false;
        }
        AdsProviders[networkName].DisplayFullscreenAds();
        AdsProviders[networkName].PreloadFullscreenAds();
        return true;
    }

    public static void ShowFullscreenAdWhenCached(LocationType location) {
        Debug.Log("AdsManager - ShowFullscreenAdWhenCached");

        // Shows right away if a network is ready for this location. Otherwise it preloads and
        // remembers the location for OnReceivedInterstitialAd.
        if (IsFullscreenAdCachedForLocation(location)) {
            ShowFullscreenAd(location);
            return;
        }

        Debug.Log("AdsManager - ShowFullscreenAdWhenCached: not cached yet... waiting");
        PreloadFullscreenAd();
        _doShowFullscreenAdWhenCached = true;
        // Only one location can wait at a time, and a later call replaces it.
        _locationAwaitingWhenCached = location;
    }

    private static void PreloadFullscreenAd() {
        if (!IsConfigAvailable || !_isSessionStarted) {
            // Starting the session also ends in a call back here from StartSessionCoroutine, so
            // the preload happens once the configuration is ready.
            StartSession(Debug.isDebugBuild);
            return;
        }
        Debug.Log("AdsManager - Preload Fullscreen Ads");

        if (!AdConfigs.ContainsKey(AdsTypes.Full)) {
            return;
        }

        foreach (AdConfig adConfig in AdConfigs[AdsTypes.Full]) {
            if (!AdsProviders.ContainsKey(adConfig.AdNetworkName)) {
                continue;
            }

            if (AdsProviders[adConfig.AdNetworkName] == null) {
                continue;
            }

            AdsProviders[adConfig.AdNetworkName].PreloadFullscreenAds();
        }
    }

    public static bool IsRewardedAdCached() {
        if (!AdConfigs.ContainsKey(AdsTypes.Rewarded)) {
            return false;
        }

        // Any ready provider with a rewarded config counts. Rewarded ads have no location check.
        bool result = AdsProviders.Keys.Any(key => AdsProviders[key].IsRewardedAdsReady && AdConfigs[AdsTypes.Rewarded].Any(adConfig => adConfig.AdNetworkName == key));
        Debug.Log("AdsManager - RewardedAdCached: " + result);
        return result;
    }

    public static void ShowRewardedAd() {
        Debug.Log("AdsManager - ShowRewardedAd _isSessionStarted: " + _isSessionStarted + " _isSessionStarted: " + IsConfigAvailable + " AdConfigs.ContainsKey(AdsTypes.Rewarded): " + AdConfigs.ContainsKey(AdsTypes.Rewarded));

        if (!IsConfigAvailable || !_isSessionStarted) {
            StartSession(Debug.isDebugBuild);
            return;
        }

        if (!AdConfigs.ContainsKey(AdsTypes.Rewarded)) {
            return;
        }

        // The weighted draw gets no location, so no config is rejected for its locations.
        if (DisplayWeightedRandomFullscreenAd(AdsTypes.Rewarded)) {
            return;
        }

        // region Backup plan displaying in order...
        List<AdConfig> adConfigs = AdConfigs[AdsTypes.Rewarded].OrderBy(ad => ad.Weight).Reverse().ToList();
        Debug.Log("AdsManager - Showing Rewarded Ad");
        foreach (AdConfig adConfig in adConfigs) {
            if (!AdsProviders.ContainsKey(adConfig.AdNetworkName)) {
                continue;
            }

            if (!AdsProviders[adConfig.AdNetworkName].IsRewardedAdsReady) {
                continue;
            }
            AdsProviders[adConfig.AdNetworkName].DisplayRewardedAds();
            break;
        }
        // endregion
    }

    /// <summary>
    /// Called whenever any provider reports a loaded interstitial. It acts only while a show is
    /// waiting and a network is ready for the waiting location.
    /// </summary>
    private static void OnReceivedInterstitialAd() {
        Debug.Log("Ads Manager - OnReceivedInterstitialAd");

        if (!_doShowFullscreenAdWhenCached || !IsFullscreenAdCachedForLocation(_locationAwaitingWhenCached)) {
            return;
        }

        Debug.Log("Ads Manager - OnReceivedInterstitialAd: received for location: " + _locationAwaitingWhenCached);
        // The flag is cleared before showing. ShowFullscreenAd would clear it too.
        _doShowFullscreenAdWhenCached = false;
        ShowFullscreenAd(_locationAwaitingWhenCached);
    }

    private static IEnumerator DownloadAdsConfiguration() {
        Debug.Log("Downloading Ads configuration");

        WWW result = OpenURL("http://ads.example/ad/data-ras.php?id=com.example.bladerun(googleplay-v1.2)");
        // OpenURL returns null when the request could not be created, and then the configuration
        // is marked unavailable.
        if (result == null) {
            IsConfigAvailable = false;
            _isConfigurationDownloading = false;
            yield break;
        }

        // The budget drops by 200 each frame, so the wait ends after 250 frames whatever their
        // length. A timeout leaves IsConfigAvailable as it was.
        int timeout = 50000;
        while (!result.isDone) {
            timeout -= 200;
            if (timeout <= 0) {
                Debug.Log("Timeout !!! Downloading Ads configuration");
                _isConfigurationDownloading = false;

                yield break;
            }

            yield return null;
        }

        string configurationText;
        if (string.IsNullOrEmpty(result.error)) {
            configurationText = result.text;
            Debug.Log(configurationText);
        } else {
            Debug.LogError("ERROR: " + result.error);
            // Offline errors give up. Other errors fall through to a built-in services document,
            // which is parsed the same way as a downloaded one.
            if (Application.internetReachability == NetworkReachability.NotReachable) {
                _isConfigurationDownloading = false;

                yield break;
            } else {
                configurationText = "<services>" +
                                    "<ip>203.0.113.15</ip>" +
                                    "<service>" +
                                    "<code>millenial-banner</code>" +
                                    "<location>" +
                                    "</location>" +
                                    "<weight>100</weight>" +
                                    "<init>MILLENNIAL_BANNER_APID</init>" +
                                    "</service>" +
                                    "<service>" +
                                    "<code>millenial-full</code>" +
                                    "<location>" +
                                    "<loc name=\"Pause\" enabled=\"1\" />" +
                                    "<loc name=\"MainMenu\"\tenabled=\"1\"/>" +
                                    "<loc name=\"Replay\" enabled=\"1\" />" +
                                    "</location>" +
                                    "<weight>50</weight>" +
                                    "<init>MILLENNIAL_FULLSCREEN_APID</init>" +
                                    "</service>" +
                                    "<service>" +
                                    "<code>unityads-full</code>" +
                                    "<location>" +
                                    "<loc name=\"Pause\" enabled=\"1\" />" +
                                    "<loc name=\"MainMenu\"\tenabled=\"1\"/>" +
                                    "<loc name=\"Replay\" enabled=\"1\" />" +
                                    "</location>" +
                                    "<weight>50</weight>" +
                                    "<init>UNITYADS_GAME_ID</init>" +
                                    "</service>" +
                                    "</services>";
            }
        }
        ParseAdsConfiguration(configurationText);
    }

    private static void ParseAdsConfiguration(string pageText) {
        // AdConfigs is only written after every service has parsed, so a throw leaves it
        // unchanged. AdTotalWeights and AdsProviders, however, change while the loop runs.
        Dictionary<AdsTypes, List<AdConfig>> tempAdconfigs = new Dictionary<AdsTypes, List<AdConfig>>();
        Debug.Log("ParseAdsConfiguration - Start");

        try {
            XmlDocument document = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while loading.
            document.XmlResolver = null;
            document.LoadXml(pageText);

            if (document.DocumentElement == null) {
                IsConfigAvailable = false;
                _isConfigurationDownloading = false;
                return;
            }
            XmlNodeList nodes = document.SelectNodes("/services/service");
            if (nodes == null) {
                IsConfigAvailable = false;
                _isConfigurationDownloading = false;
                return;
            }

            foreach (XmlElement node in nodes) {
                // Indexing [0] throws when a service lacks code, weight or init. The outer catch
                // then marks the whole configuration unavailable.
                string adNetworkNameConfiguration = node.GetElementsByTagName("code")[0].InnerText; //Like millenial-banner
                XmlNodeList locationNodes = node.SelectNodes("location/loc");
                int weight = int.Parse(node.GetElementsByTagName("weight")[0].InnerText);
                string gameId = node.GetElementsByTagName("init")[0].InnerText;

                // A code such as unityads-full splits into unityads and full, which EnumTryParse
                // maps to the provider and the ad type. A code without a dash throws at index 1.
                string[] adNetworkConfiguration = adNetworkNameConfiguration.Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                AdProvider adNetworkName = EnumTryParse<AdProvider>(adNetworkConfiguration[0]);
                string adType = adNetworkConfiguration[1];

                AdsTypes adsType = EnumTryParse<AdsTypes>(adType);

                List<Location> locations = new List<Location>();
                if (locationNodes != null) {
                    foreach (XmlElement locationNode in locationNodes) {
                        try {
                            // Enum.Parse needs the exact name. An unknown name throws, and the
                            // inner catch drops only that location.
                            LocationType locationType = (LocationType)Enum.Parse(typeof(LocationType), locationNode.GetAttribute("name"));

                            if (locationType == LocationType.MainMenu) {
                                int reloadOnFail;
                                string reloadOnFailAttribute = locationNode.GetAttribute("ReloadOnFail");
                                if (!string.IsNullOrEmpty(reloadOnFailAttribute) && int.TryParse(reloadOnFailAttribute, out reloadOnFail)) {
                                    ReloadOnFailTimeout = reloadOnFail;
                                }
                            }

                            //read enabled tag for every location
                            bool configLocation_Enabled = true;
                            string enabledAttribute = locationNode.GetAttribute("enabled");
                            if (!string.IsNullOrEmpty(enabledAttribute)) {
                                // A missing attribute means enabled. Any value other than "1", "0"
                                // included, disables the location.
                                configLocation_Enabled = enabledAttribute == "1";
                            }

                            //banners
                            if (adsType == AdsTypes.Banner) {
                                //parsing banners info
                                int configLocation_X = 0;
                                int configLocation_Y = 0;
                                Parent configLocation_Parent = Parent.None;
                                Parent configLocation_Parent2 = Parent.Hotbar;
                                AdBannerType configLocation_BannerType = AdBannerType.UniversalBanner320X50;
                                AdPivot configLocation_AdPivot = AdPivot.TopCentered;
                                int configLocation_RefreshFrequency = 120;

                                string x = locationNode.GetAttribute("x");
                                if (!string.IsNullOrEmpty(x)) {
                                    // On failure, int.TryParse writes 0 into its output. So a
                                    // malformed x, y or freq becomes 0, not the default above, and
                                    // a bad freq gives a refresh of 0 rather than 120.
                                    int.TryParse(x, out configLocation_X);
                                }
                                string y = locationNode.GetAttribute("y");
                                if (!string.IsNullOrEmpty(y)) {
                                    int.TryParse(y, out configLocation_Y);
                                }
                                string parent = locationNode.GetAttribute("parent");
                                if (!string.IsNullOrEmpty(parent)) {
                                    configLocation_Parent = EnumTryParse<Parent>(parent);
                                }
                                string parent2 = locationNode.GetAttribute("parent2");
                                if (!string.IsNullOrEmpty(parent2)) {
                                    configLocation_Parent2 = EnumTryParse<Parent>(parent2);
                                }
                                string size = locationNode.GetAttribute("size");
                                if (!string.IsNullOrEmpty(size)) {
                                    configLocation_BannerType = EnumTryParse<AdBannerType>(size);
                                }
                                string pivot = locationNode.GetAttribute("pivot");
                                if (!string.IsNullOrEmpty(pivot)) {
                                    configLocation_AdPivot = EnumTryParse<AdPivot>(pivot);
                                }
                                string freq = locationNode.GetAttribute("freq");
                                if (!string.IsNullOrEmpty(freq)) {
                                    int.TryParse(freq, out configLocation_RefreshFrequency);
                                }

                                locations.Add(new Location(locationType, configLocation_Enabled, configLocation_X, configLocation_Y, configLocation_Parent, configLocation_BannerType, configLocation_AdPivot, configLocation_RefreshFrequency, configLocation_Parent2));
                            } else {
                                // Non-banner locations keep only their type and enabled flag.
                                locations.Add(new Location(locationType, configLocation_Enabled));
                            }
                        }
                        catch (Exception e) {
                        }
                    }
                }

                // The total restarts at zero the first time a type appears in this document. Types
                // missing from the document keep their old total.
                if (!tempAdconfigs.ContainsKey(adsType)) {
                    tempAdconfigs[adsType] = new List<AdConfig>();
                    AdTotalWeights[adsType] = 0;
                }
                // Each config owns the weight slice (Start, End], and the running total then moves
                // past End by one. For example, weights 50 and 50 give slices (0,50] and (51,101]
                // with a total of 102. The totals are kept in AdTotalWeights, counted afresh from
                // the first service of each type.
                tempAdconfigs[adsType].Add(new AdConfig(adNetworkName, weight, locations, AdTotalWeights[adsType], AdTotalWeights[adsType] + weight));
                AdTotalWeights[adsType] += weight + 1;

                // Adapters and their event handlers are created only once per network, so parsing
                // again does not subscribe the handlers twice.
                if (!AdsProviders.ContainsKey(adNetworkName)) {
                    AdsProviders[adNetworkName] = GetAdsProdiver(adNetworkName);
                    AdsProviders[adNetworkName].FullscreenAdDismissed += OnFullscreenAdDismissed;
                    AdsProviders[adNetworkName].FullscreenAdDisplayed += OnFullscreenAdDisplayed;
                    AdsProviders[adNetworkName].BannerAdDisplayed += OnBannerAdDisplayed;
                    AdsProviders[adNetworkName].BannerAdHide += OnBannerAdHide;
                    AdsProviders[adNetworkName].FailedToLoadBanner += OnFailedToLoadBanner;
                    AdsProviders[adNetworkName].ReceivedInterstitialAd += OnReceivedInterstitialAd;
                    AdsProviders[adNetworkName].RewardedAdCompleted += OnRewardedAdCompleted;
                    Debug.Log("Added " + adNetworkName);
                }

                switch (adsType) {
                    case AdsTypes.Banner:
                        AdsProviders[adNetworkName].BannerAdId = gameId;
                        break;

                    // Full and Rewarded share FullscreenAdId, so whichever of the network's
                    // services comes later sets the value.
                    case AdsTypes.Full:
                    case AdsTypes.Rewarded:
                        AdsProviders[adNetworkName].FullscreenAdId = gameId;
                        break;
                    default:
                        // An ad type outside the three handled ones throws, and the outer catch
                        // rejects the whole configuration.
                        throw new ArgumentOutOfRangeException();
                }
            }

            foreach (KeyValuePair<AdsTypes, List<AdConfig>> configPair in tempAdconfigs) {
                // OrderBy keeps document order for equal weights and Reverse flips it, so
                // equal-weight configs end up in reverse document order.
                List<AdConfig> configs = configPair.Value.OrderBy(ac => ac.Weight).Reverse().ToList();
                AdConfigs[configPair.Key] = configs;
            }
        }
        catch (Exception e) {
            Debug.Log(e.ToString());
            IsConfigAvailable = false;
            _isConfigurationDownloading = false;
            return;
        }

        IsConfigAvailable = true;
        Debug.Log("ParseAdsConfiguration - Finish (IsConfigAvailable = true)");
    }

    private static T EnumTryParse<T>(string value) {
        // Enum.IsDefined compares names by case. The value is passed through FirstLetterToUpper
        // first so that lowercase codes like unityads can match.
        value = value.FirstLetterToUpper();
        if (Enum.IsDefined(typeof(T), value)) {
            return (T)Enum.Parse(typeof(T), value);
        }

        Debug.LogWarning(string.Format("{0} is not found in {1}", value, typeof(T)));
        // An unknown name gives the enum's zero value, which callers use as if it had been parsed.
        return default(T);
    }

    public static WWW OpenURL(string url) {
        WWW www = null;
        try {
            // Errors thrown while creating the request are logged and turned into a null result.
            www = new WWW(url);
        }
        catch (Exception e) {
            Debug.LogError(e.Message);
        }
        return www;
    }

    private static AbstractAdsProvider GetAdsProdiver(AdProvider adName) {
        // Only the two known networks get an adapter. Any other value maps to null.
        switch (adName) {
            case AdProvider.Millenial:
                return new MmediaAdapter();
            case AdProvider.Unityads:
                return new UnityAdsAdapter();
            default:
                return null;
        }
    }

    private class AdConfigComparer<T> : IComparer<T> where T : AdConfig {
        public int Compare(T x, T y) {
            // Orders by weight descending, so List.Sort puts the heaviest config first. Equal
            // weights compare as 0, and List.Sort does not keep their order.
            return x.Weight == y.Weight ? 0 : (x.Weight < y.Weight ? 1 : -1);
        }
    }

    private static void OnFullscreenAdDismissed() {
        Debug.Log("AdsManager - IsDisplayingFullscreenAds = false;");
        // The flag is updated before subscribers run, so they see the dismissed state.
        IsDisplayingFullscreenAds = false;

        if (FullscreenAdDismissed != null) {
            FullscreenAdDismissed();
        }
    }

    private static void OnFullscreenAdDisplayed() {
        Debug.Log("AdsManager - IsDisplayingFullscreenAds = true;");
        IsDisplayingFullscreenAds = true;

        if (FullscreenAdDisplayed != null) {
            FullscreenAdDisplayed();
        }
    }

    private static void OnBannerAdDisplayed() {
        // Middle pivots leave the position at (0,0).
        Vector2 pos = new Vector2();
        Vector2i bannerSize = GetBannerSizeInPx();
        switch (_lastAdPivot) {
            case AdPivot.TopCentered:
                // The y value counts from the bottom of the screen. For a 1080×1920 screen, a
                // 640×100 banner at TopCentered with no offsets gives ((1080+640)/2, 1920) = (860,
                // 1920).
                pos = new Vector2((Screen.width + bannerSize.X) / 2f + _lastHorizontalOffset, Screen.height - _lastVerticalOffset);
                break;
            case AdPivot.TopLeft:
                pos = new Vector2(bannerSize.X + _lastHorizontalOffset, Screen.height - _lastVerticalOffset);
                break;
            case AdPivot.TopRight:
                pos = new Vector2(Screen.width - bannerSize.X - _lastHorizontalOffset, Screen.height - _lastVerticalOffset);
                break;
            case AdPivot.BottomCentered:
                // Bottom pivots put y at the banner height plus the offset, for example 100 for
                // the 640×100 banner with no offset.
                pos = new Vector2((Screen.width + bannerSize.X) / 2f + _lastHorizontalOffset, bannerSize.Z + _lastVerticalOffset);
                break;
            case AdPivot.BottomLeft:
                pos = new Vector2(bannerSize.X + _lastHorizontalOffset, bannerSize.Z + _lastVerticalOffset);
                break;
            case AdPivot.BottomRight:
                pos = new Vector2(Screen.width - bannerSize.X - _lastHorizontalOffset, bannerSize.Z + _lastVerticalOffset);
                break;
            case AdPivot.MiddleCentered:
            case AdPivot.MiddleLeft:
            case AdPivot.MiddleRight:
                break;
        }

        if (BannerAdDisplayed != null) {
            BannerAdDisplayed(_lastAdPivot, pos);
        }
    }

    private static void OnBannerAdHide() {
        if (BannerAdHide != null) {
            BannerAdHide();
        }
    }

    private static void OnFailedToLoadBanner() {
        if (FailedToLoadBanner != null) {
            FailedToLoadBanner();
        }
    }

    private static void OnRewardedAdCompleted() {
        if (RewardedAdCompleted != null) {
            RewardedAdCompleted();
        }
    }
}
