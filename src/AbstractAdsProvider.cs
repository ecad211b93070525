using System;

/// <summary>
/// Base of the ad network adapters: the ad ids, readiness, whether a banner is up, and the events
/// AdsManager listens to, raised by the adapters through the protected On* methods.
/// </summary>
public abstract class AbstractAdsProvider
{
	public event Action FullscreenAdDismissed;
	public event Action FullscreenAdDisplayed;
	public event Action BannerAdDisplayed;
	public event Action BannerAdHide;
	public event Action FailedToLoadBanner;
	public event Action ReceivedInterstitialAd;
	public event Action RewardedAdCompleted;

	protected string BannerId { get; set; }

	protected string FullscreenId { get; set; }

	/// <summary>
	/// True from ShowBannerAd until HideBannerAds.
	/// </summary>
	protected bool BannerIsShowing { get; private set; }

	public bool IsBannerAdsReady { get; protected set; }

	public virtual bool IsFullscreenAdsReady { get; protected set; }

	/// <summary>
	/// Networks without rewarded ads keep this false.
	/// </summary>
	public virtual bool IsRewardedAdsReady
	{
		get { return false; }
	}

	public virtual string BannerAdId
	{
		set { BannerId = value; }
	}

	public virtual string FullscreenAdId
	{
		set { FullscreenId = value; }
	}

	public abstract void StartSession(bool testMode);

	public abstract void EndSession();

	public abstract void PreloadFullscreenAds();

	public abstract void DisplayFullscreenAds();

	public abstract void RefreshBannerAds();

	/// <summary>
	/// Networks without rewarded ads show nothing; AdsManager asks only when IsRewardedAdsReady.
	/// </summary>
	public virtual void DisplayRewardedAds()
	{
	}

	/// <summary>
	/// Adapters that show banners override this to load one, and call the base to mark it shown.
	/// </summary>
	public virtual void ShowBannerAd(AdBannerType type, AdPivot pivot, int horizontalOffset, int verticalOffset, int refreshSeconds)
	{
		BannerIsShowing = true;
	}

	/// <summary>
	/// Marks the banner hidden and raises BannerAdHide if one was up.
	/// </summary>
	public virtual void HideBannerAds(bool destroy)
	{
		bool wasShowing = BannerIsShowing;
		BannerIsShowing = false;
		if (wasShowing)
			OnBannerAdHide();
	}

	protected void OnFullscreenAdDismissed()
	{
		if (FullscreenAdDismissed != null)
			FullscreenAdDismissed();
	}

	protected void OnFullscreenAdDisplayed()
	{
		if (FullscreenAdDisplayed != null)
			FullscreenAdDisplayed();
	}

	protected void OnBannerAdDisplayed()
	{
		if (BannerAdDisplayed != null)
			BannerAdDisplayed();
	}

	protected void OnBannerAdHide()
	{
		if (BannerAdHide != null)
			BannerAdHide();
	}

	protected void OnFailedToLoadBanner()
	{
		if (FailedToLoadBanner != null)
			FailedToLoadBanner();
	}

	protected void OnReceivedInterstitialAd()
	{
		if (ReceivedInterstitialAd != null)
			ReceivedInterstitialAd();
	}

	protected void OnRewardedAdCompleted()
	{
		if (RewardedAdCompleted != null)
			RewardedAdCompleted();
	}
}
