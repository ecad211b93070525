// Stand-in for the Millennial Media ad SDK (MmediaAd, MmediaAdAgent, AdBannerType, AdPivot), an ad network: no ad is
// fetched. A load is answered on the next frame through the agent's events, a shown banner or interstitial is printed,
// and an interstitial closes itself a short while (real time) after it is shown.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mmedia.Ads
{
	/// <summary>Keeps the namespace the game imports; nothing in it is used.</summary>
	internal static class AdsNamespace
	{
	}
}

public enum AdBannerType
{
	None,
	UniversalBanner320X50,
	TabletsIABMRect300x250,
	TabletsIABBanner468x60,
	TabletsIABLeaderBoard728x90,
	TabletsIABSkyScraper120x600
}

public enum AdPivot
{
	TopCentered,
	TopLeft,
	TopRight,
	BottomCentered,
	BottomLeft,
	BottomRight,
	MiddleCentered,
	MiddleLeft,
	MiddleRight
}

public class MmediaAd
{
	private const float InterstitialSeconds = 2f;
	private static MmediaAd _instance;

	private bool _bannerLoaded;
	private bool _bannerShown;
	private bool _interstitialLoaded;

	public static MmediaAd Instance()
	{
		if (_instance == null)
			_instance = new MmediaAd();
		return _instance;
	}

	public void LoadBannerAd(AdBannerType type, AdPivot pivot, int hOffset, int vOffset, bool option)
	{
		MmediaAdAgent.Post(0f, () =>
		{
			_bannerLoaded = true;
			MmediaAdAgent.RaiseReceiveAd();
		});
	}

	public void ShowBannerAd()
	{
		if (!_bannerLoaded)
			return;
		if (!_bannerShown)
			Host.Print("[ad] banner shown");
		_bannerShown = true;
		MmediaAdAgent.RaiseAdShown();
	}

	public void HideBannerAd()
	{
		if (_bannerShown)
			Host.Print("[ad] banner hidden");
		_bannerShown = false;
		MmediaAdAgent.RaiseAdHidden();
	}

	public void DestroyBannerAd()
	{
		_bannerLoaded = false;
		HideBannerAd();
	}

	public void RefreshBannerAd()
	{
		if (_bannerLoaded)
			MmediaAdAgent.Post(0f, MmediaAdAgent.RaiseReceiveAd);
	}

	public void LoadInterstitialAd(bool option)
	{
		if (_interstitialLoaded)
		{
			MmediaAdAgent.Post(0f, () => MmediaAdAgent.RaiseFailedToReceiveAdInterstitial("Interstitial ad already cached"));
			return;
		}
		MmediaAdAgent.Post(0f, () =>
		{
			_interstitialLoaded = true;
			MmediaAdAgent.RaiseReceiveAdInterstitial();
		});
	}

	public void ShowInterstitialAd()
	{
		if (!_interstitialLoaded)
			return;
		_interstitialLoaded = false;
		Host.Print("[ad] interstitial shown");
		MmediaAdAgent.RaisePresentScreenInterstitial();
		MmediaAdAgent.Post(InterstitialSeconds, () =>
		{
			Host.Print("[ad] interstitial closed");
			MmediaAdAgent.RaiseDismissScreenInterstitial();
		});
	}
}

/// <summary>The SDK's agent object: it carries the ad ids and delivers the SDK's answers on later frames.</summary>
public class MmediaAdAgent : MonoBehaviour
{
	private sealed class Pending
	{
		public int Frame;
		public float Due;
		public Action Action;
	}

	private static readonly List<Pending> _pending = new List<Pending>();

	public string bannerApIdAndroid;
	public string interstitialApIdAndroid;

	public static event Action OnReceiveAd;
	public static event Action<string> OnFailedToReceiveAd;
	public static event Action OnPresentScreen;
	public static event Action OnDismissScreen;
	public static event Action OnLeaveApplication;
	public static event Action OnReceiveAdInterstitial;
	public static event Action<string> OnFailedToReceiveAdInterstitial;
	public static event Action OnPresentScreenInterstitial;
	public static event Action OnDismissScreenInterstitial;
	public static event Action OnLeaveApplicationInterstitial;
	public static event Action OnReceiveAdPrestitial;
	public static event Action<string> OnFailedToReceiveAdPrestitial;
	public static event Action OnPresentScreenPrestitial;
	public static event Action OnDismissScreenPrestitial;
	public static event Action OnLeaveApplicationPrestitial;
	public static event Action OnAdShown;
	public static event Action OnAdHidden;

	/// <summary>Queues an answer of the SDK: a live agent runs it on a later frame, after that many seconds of real time.</summary>
	internal static void Post(float seconds, Action action)
	{
		_pending.Add(new Pending { Frame = Time.frameCount, Due = Time.realtimeSinceStartup + seconds, Action = action });
	}

	internal static void RaiseReceiveAd()
	{
		if (OnReceiveAd != null)
			OnReceiveAd();
	}

	internal static void RaiseAdShown()
	{
		if (OnAdShown != null)
			OnAdShown();
	}

	internal static void RaiseAdHidden()
	{
		if (OnAdHidden != null)
			OnAdHidden();
	}

	internal static void RaiseReceiveAdInterstitial()
	{
		if (OnReceiveAdInterstitial != null)
			OnReceiveAdInterstitial();
	}

	internal static void RaiseFailedToReceiveAdInterstitial(string error)
	{
		if (OnFailedToReceiveAdInterstitial != null)
			OnFailedToReceiveAdInterstitial(error);
	}

	internal static void RaisePresentScreenInterstitial()
	{
		if (OnPresentScreenInterstitial != null)
			OnPresentScreenInterstitial();
	}

	internal static void RaiseDismissScreenInterstitial()
	{
		if (OnDismissScreenInterstitial != null)
			OnDismissScreenInterstitial();
	}

	private void Awake()
	{
		// The SDK answers the object of this exact name (the game finds it so, also after instantiating the prefab), and the
		// agent serves the whole session, across scene loads.
		gameObject.name = "MmediaAdAgent";
		DontDestroyOnLoad(gameObject);
	}

	private void Update()
	{
		foreach (Pending p in _pending.ToArray())
		{
			if (p.Frame >= Time.frameCount || p.Due > Time.realtimeSinceStartup + 0.0001f)
				continue;
			_pending.Remove(p);
			p.Action();
		}
	}

	private void OnDestroy()
	{
		// The session has ended: answers still on their way are dropped.
		_pending.Clear();
	}
}
