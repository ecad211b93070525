/*
 * Drives banner and interstitial ads through MmediaAd.Instance() and reacts to static
 * MmediaAdAgent events. StartSession creates the agent object from Resources if it is absent and
 * subscribes the handlers, and EndSession destroys the agent and removes them. ShowBannerAd stores
 * its settings so that a failed banner load can be retried with the same settings after
 * AdsManager.ReloadOnFailTimeout. A received banner is shown and one refresh is scheduled after
 * _refreshFrequency. The _isRefreshing and _isReloading flags and the stored coroutines keep at
 * most one refresh and one reload pending, and HideBannerAds cancels both.
 */
using System;
using System.Collections;
using UnityEngine;

public class MmediaAdapter : AbstractAdsProvider
{
	/// <summary>
	/// Last banner settings from ShowBannerAd, replayed by ShowPreviousConfiguration on a retry.
	/// </summary>
	private AdBannerType _prevType = AdBannerType.None;
	private AdPivot _prevAdPivot;
	private int _prevHorizontalOffset;
	private int _prevVerticalOffset;
	private int _refreshFrequency;
	/// <summary>
	/// True after a banner arrives and false after a failure; a retry is skipped while it is true.
	/// </summary>
	private bool _receivedAd;
	
	/// <summary>
	/// Kept so HideBannerAds can stop the same coroutine instances that were started on
	/// Immortal.Instance.
	/// </summary>
	private IEnumerator _refreshBannerAdsCoroutine;
	private IEnumerator _reloadBannerAdsCoroutine;
	private bool _isRefreshing;
	private bool _isReloading;

	public MmediaAdapter()
	{
		BannerId = "YOUR_MMEDIA_BANNER_APID";
		FullscreenId = "YOUR_MMEDIA_INTERSTITIAL_APID";
	}

	/// <summary>
	/// Stores the id and pushes it to a live agent; if there is none yet, StartSession copies it
	/// when it creates the agent.
	/// </summary>
	public override string BannerAdId
	{
		set
		{
			BannerId = value;
			if (GameObject.Find("MmediaAdAgent") != null)
				GameObject.Find("MmediaAdAgent").GetComponent<MmediaAdAgent>().bannerApIdAndroid = BannerId;
		}
	}

	public override string FullscreenAdId
	{
		set
		{
			FullscreenId = value;
			if (GameObject.Find("MmediaAdAgent") != null)
				GameObject.Find("MmediaAdAgent").GetComponent<MmediaAdAgent>().interstitialApIdAndroid = FullscreenId;
		}
	}
	
	public override void HideBannerAds(bool destroy = false)
	{
		if (destroy)
		{
			MmediaAd.Instance().DestroyBannerAd();
		}
		else
		{
			MmediaAd.Instance().HideBannerAd();
		}
		// A coroutine stopped mid-wait never reaches the line that clears its flag, so both flags
		// are reset here by hand; without this no later refresh or reload could start.
		if (_reloadBannerAdsCoroutine != null)
			Immortal.Instance.StopCoroutine(_reloadBannerAdsCoroutine);
		if (_refreshBannerAdsCoroutine != null)
			Immortal.Instance.StopCoroutine(_refreshBannerAdsCoroutine);
		_isReloading = false;
		_isRefreshing = false;
		base.HideBannerAds(destroy);
	}

	public override void ShowBannerAd(AdBannerType type, AdPivot adPivot, int horizontalOffset, int verticalOffset, int refreshFrequency)
	{
		base.ShowBannerAd(type, adPivot, horizontalOffset, verticalOffset, refreshFrequency);
		_prevType = type;
		_prevAdPivot = adPivot;
		_prevHorizontalOffset = horizontalOffset;
		_prevVerticalOffset = verticalOffset;
		_refreshFrequency = refreshFrequency;
		MmediaAd.Instance().LoadBannerAd(type, adPivot, horizontalOffset, verticalOffset, true);
	}
	
	public override void RefreshBannerAds()
	{
		if (!BannerIsShowing)
		{
			Debug.Log("Mmedia - RefreshBannerAds - banners isn't showing");
			return;
		}
		MmediaAd.Instance().RefreshBannerAd();
		Debug.Log("Mmedia - RefreshBannerAds by RefreshBannerAdsCoroutine");
	}

	public override void DisplayFullscreenAds()
	{
		Debug.Log("Showing Mmedia interstitial ads");
		MmediaAd.Instance().ShowInterstitialAd();
		// The next interstitial is requested right after showing one, and IsFullscreenAdsReady
		// stays false until it arrives.
		PreloadFullscreenAds();
	}

	public override void PreloadFullscreenAds()
	{
		Debug.Log("MmediaAdAgent - PreloadFullscreenAds");
		IsFullscreenAdsReady = false;
		MmediaAd.Instance().LoadInterstitialAd(true);
	}

	public override void StartSession(bool isTestMode)
	{
		// Banners count as ready at once, but interstitials only after a receive event.
		IsBannerAdsReady = true;
		IsFullscreenAdsReady = false;
		if (GameObject.Find("MmediaAdAgent") == null)
		{
			var mmediaAd = (GameObject)GameObject.Instantiate(Resources.Load("MmediaAdAgent"));
			mmediaAd.GetComponent<MmediaAdAgent>().bannerApIdAndroid = BannerId;
			mmediaAd.GetComponent<MmediaAdAgent>().interstitialApIdAndroid = FullscreenId;
		}
		// Nine handlers are added here, and EndSession removes the same nine.
		MmediaAdAgent.OnReceiveAdInterstitial += MmediaAdAgentOnOnReceiveAdInterstitial;
		MmediaAdAgent.OnFailedToReceiveAdInterstitial += MmediaAdAgentOnOnFailedToReceiveAdInterstitial;
		MmediaAdAgent.OnPresentScreenInterstitial += MmediaAdAgentOnShowFullscreenAds;
		MmediaAdAgent.OnDismissScreenInterstitial += MmediaAdAgentOnHideFullscreenAds;
		MmediaAdAgent.OnAdShown += this.MmediaAdAgentOnOnAdShown;
		MmediaAdAgent.OnReceiveAd += MmediaAdAgentOnReceiveAd;
		MmediaAdAgent.OnFailedToReceiveAd += MmediaAdAgentOnFailedToReceiveAd;
		MmediaAdAgent.OnPresentScreen += MmediaAdAgentOnPresentScreen;
		MmediaAdAgent.OnDismissScreen += MmediaAdAgentOnDismissScreen;
	}
	
	public override void EndSession()
	{
		if (GameObject.Find("MmediaAdAgent") != null)
			GameObject.Destroy(GameObject.Find("MmediaAdAgent"));
		MmediaAdAgent.OnReceiveAdInterstitial -= MmediaAdAgentOnOnReceiveAdInterstitial;
		MmediaAdAgent.OnFailedToReceiveAdInterstitial -= MmediaAdAgentOnOnFailedToReceiveAdInterstitial;
		MmediaAdAgent.OnPresentScreenInterstitial -= MmediaAdAgentOnShowFullscreenAds;
		MmediaAdAgent.OnDismissScreenInterstitial -= MmediaAdAgentOnHideFullscreenAds;
		MmediaAdAgent.OnAdShown -= this.MmediaAdAgentOnOnAdShown;
		MmediaAdAgent.OnReceiveAd -= MmediaAdAgentOnReceiveAd;
		MmediaAdAgent.OnFailedToReceiveAd -= MmediaAdAgentOnFailedToReceiveAd;
		MmediaAdAgent.OnPresentScreen -= MmediaAdAgentOnPresentScreen;
		MmediaAdAgent.OnDismissScreen -= MmediaAdAgentOnDismissScreen;
	}

	private void MmediaAdAgentOnHideFullscreenAds()
	{
		OnFullscreenAdDismissed();
		// Preloading on dismissal keeps a fresh interstitial coming after every one shown.
		PreloadFullscreenAds();
	}

	private void MmediaAdAgentOnOnFailedToReceiveAdInterstitial(string err)
	{
		Debug.Log("MmediaAdAgent - Failed To Receive Ad Interstitial: " + err);
		// Failure messages saying an ad is already cached count as ready; for example an error
		// containing "Interstitial ad already cached" raises OnReceivedInterstitialAd, while any
		// other message leaves ads not ready.
		IsFullscreenAdsReady = err.Contains("Previously fetched ad exists in the playback queue") ||
		                       err.Contains("Interstitial ad already cached");
		if (IsFullscreenAdsReady)
			OnReceivedInterstitialAd();
	}

	private void MmediaAdAgentOnOnReceiveAdInterstitial()
	{
		Debug.Log("MmediaAdAgent - Received Ad Interstitial");
		IsFullscreenAdsReady = true;
		OnReceivedInterstitialAd();
	}

	private void MmediaAdAgentOnShowFullscreenAds()
	{
		Debug.Log("MmediaAdAgent - Show Fullscreen Ads");
		OnFullscreenAdDisplayed();
	}

	//banner
	private void MmediaAdAgentOnDismissScreen()
	{
		Debug.Log("Mmedia - Banner ad Dismissed");
	}

	//banner
	private void MmediaAdAgentOnPresentScreen()
	{
		Debug.Log("Mmedia - Banner ad Displayed");
	}

	//banner
	private void MmediaAdAgentOnFailedToReceiveAd(string err)
	{
		Debug.Log("Mmedia - failed to load banner. Error: " + err);
		// Failures while no banner should be showing are logged only and trigger no retry.
		if (!BannerIsShowing) return;
		_receivedAd = false;

		// A reload still waiting is kept, so the stored reference stays the one HideBannerAds stops.
		if (!_isReloading)
		{
			_reloadBannerAdsCoroutine = ReloadBannerAdsCoroutine();
			Immortal.Instance.StartCoroutine(_reloadBannerAdsCoroutine);
		}
		// Drops the one-shot handler left by a failed retry so it can't pile up over repeated
		// failures; ShowPreviousConfiguration adds it again.
		MmediaAdAgent.OnReceiveAd -= MmediaAdAgentOnReceiveAdAfterReload;
		OnFailedToLoadBanner();
	}

	//banner
	private void MmediaAdAgentOnReceiveAd()
	{
		Debug.Log("Mmedia - Received banner ad");
		_receivedAd = true;
		MmediaAd.Instance().ShowBannerAd();
		// The refresh cycle is restarted from each received banner, since each
		// RefreshBannerAdsCoroutine runs only one refresh.
		StartRefreshCoroutine();
	}

	//banner
	private void MmediaAdAgentOnOnAdShown()
	{
		OnBannerAdDisplayed();
	}

	private void StartRefreshCoroutine()
	{
		if (_isRefreshing)
			return;
		_refreshBannerAdsCoroutine = RefreshBannerAdsCoroutine();
		Immortal.Instance.StartCoroutine(_refreshBannerAdsCoroutine);
	}

	private IEnumerator RefreshBannerAdsCoroutine()
	{
		if (_isRefreshing)
		{
			yield break;
		}
		_isRefreshing = true;
		Debug.Log("Mmedia - RefreshBannerAdsCoroutine - start");
		// A frequency below 5 turns refresh off: the coroutine exits with _isRefreshing still
		// true, so no refresh starts again until HideBannerAds clears it.
		if (_refreshFrequency < 5)
		{
			Debug.Log("Mmedia - RefreshBannerAdsCoroutine - _refreshFrequency < 5");
			yield break;
		}
		// WaitForSeconds counts scaled time, so multiplying by timeScale keeps the delay in real
		// seconds: a frequency of 30 at timeScale 0.5 waits 15 scaled seconds, which is 30 real
		// ones.
		yield return new WaitForSeconds(_refreshFrequency * Time.timeScale);

		RefreshBannerAds();

		Debug.Log("Mmedia - RefreshBannerAdsCoroutine - end");
		// Cleared only after the refresh, so a receive event during the wait can't start a second
		// coroutine.
		_isRefreshing = false;
	}

	private IEnumerator ReloadBannerAdsCoroutine()
	{
		if (_isReloading)
		{
			yield break;
		}
		_isReloading = true;

		yield return new WaitForSeconds(AdsManager.ReloadOnFailTimeout * Time.timeScale);

		// Cleared before the retry so that a failure of this retry can schedule another one.
		_isReloading = false;

		ShowPreviousConfiguration();
	}

	private void ShowPreviousConfiguration()
	{
		// A banner that arrived during the wait makes the retry unnecessary.
		if (_receivedAd)
			return;
		MmediaAd.Instance().LoadBannerAd(
			_prevType,
			_prevAdPivot,
			_prevHorizontalOffset,
			_prevVerticalOffset,
			true
		);

		MmediaAdAgent.OnReceiveAd += MmediaAdAgentOnReceiveAdAfterReload;
		
		Debug.Log("Mmedia - RefreshBannerAds by ReloadBannerAdsCoroutine");
	}

	private void MmediaAdAgentOnReceiveAdAfterReload()
	{
		// Unsubscribes itself first, so it runs at most once per retry.
		MmediaAdAgent.OnReceiveAd -= MmediaAdAgentOnReceiveAdAfterReload;
		MmediaAd.Instance().ShowBannerAd();
		Debug.Log("Mmedia - MmediaAdAgentOnReceiveAdAfterReload - MmediaAd.Instance().ShowBannerAd()");
	}
}
