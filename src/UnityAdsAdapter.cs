using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Unity Ads adapter. Readiness is read live from the SDK for the "video" and "rewardedVideo"
/// placements, and no preloading or banners are done here.
/// </summary>
public class UnityAdsAdapter : AbstractAdsProvider
{
	public UnityAdsAdapter()
	{
		FullscreenId = "YOUR_UNITY_ADS_GAME_ID";
	}

	public override bool IsFullscreenAdsReady
	{
		get
		{
			return Advertisement.IsReady("video");
		}
	}

	public override bool IsRewardedAdsReady
	{
		get
		{
			return Advertisement.IsReady("rewardedVideo");
		}
	}

	public override void DisplayFullscreenAds()
	{
		Advertisement.Show(
			"video",
			new ShowOptions
			{
				resultCallback = ResultCallback,
				gamerSid = FullscreenId      
			}
		);
		// The displayed event is raised right after Show is called. Every ShowResult, including a
		// skip or a failure, is reported as a dismissal; a rewarded video watched to its end is
		// also reported as completed.
		OnFullscreenAdDisplayed();
	}

	public override void DisplayRewardedAds()
	{
		Advertisement.Show(
			"rewardedVideo",
			new ShowOptions
			{
				resultCallback = RewardedResultCallback,
				gamerSid = FullscreenId
			}
		);
		OnFullscreenAdDisplayed();
	}

	private void ResultCallback(ShowResult showResult)
	{
		OnFullscreenAdDismissed();
	}

	private void RewardedResultCallback(ShowResult showResult)
	{
		if (showResult == ShowResult.Finished)
			OnRewardedAdCompleted();
		OnFullscreenAdDismissed();
	}
	
	public override void EndSession()
	{
	}

	public override void PreloadFullscreenAds()
	{
	}
	
	public override void RefreshBannerAds()
	{
	}

	public override void StartSession(bool isTestMode)
	{
		if (Advertisement.isSupported)
		{
			// FullscreenId is also used as the Unity Ads game id.
			Advertisement.Initialize(FullscreenId, isTestMode);
		}
		else
		{
			Debug.Log("UnityAds start session - Platform not supported");
		}
	}
}
