using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

[assembly: TestCollectionOrderer("AdsTestsFirst", "Tests")]

/// <summary>
/// Runs AdsTests before the other classes. AdsManager downloads and parses a configuration once a session (a session runs
/// until EndSession), and a level or store test would start that session with the built-in one.
/// </summary>
public class AdsTestsFirst : ITestCollectionOrderer
{
	public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
	{
		return collections.OrderBy(c => c.DisplayName.EndsWith(" AdsTests") ? 0 : 1);
	}
}

/// <summary>
/// Serves the ads configuration from a local HTTP server that WWW is pointed at, and starts the session through
/// AdsManager's own show requests: first a configuration with a service lacking a dash, then (at the retry) a good one.
/// </summary>
public class AdsFixture : IDisposable
{
	public const string Refused = "<services>"
		+ "<service><code>millenial-banner</code><weight>10</weight><init>OLD</init></service>"
		+ "<service><code>unityads</code><weight>10</weight><init>X</init></service>"
		+ "</services>";

	public const string Served = "<services>"
		+ "<service><code>millenial-banner</code><location>"
		+ "<loc name=\"None\" x=\"10\" y=\"5\" parent=\"hotbar\" size=\"tabletsIABBanner468x60\" pivot=\"bottomLeft\" freq=\"30\"/>"
		+ "<loc name=\"Store\" enabled=\"1\"/>"
		+ "<loc name=\"Pause\" enabled=\"0\"/>"
		+ "<loc name=\"Replay\" enabled=\"1\" x=\"2\" pivot=\"topRight\"/>"
		+ "</location><weight>100</weight><init>BANNER_ID</init></service>"
		+ "<service><code>millenial-full</code><location><loc name=\"Pause\" enabled=\"1\"/><loc name=\"Replay\" enabled=\"0\"/></location>"
		+ "<weight>70</weight><init>FULL_ID</init></service>"
		+ "<service><code>unityads-full</code><location><loc name=\"Pause\"/><loc name=\"MainMenu\" enabled=\"0\" ReloadOnFail=\"30\"/></location>"
		+ "<weight>0</weight><init>GAME_ID</init></service>"
		+ "<service><code>unityads-rewarded</code><weight>10</weight><init>GAME_ID</init></service>"
		+ "</services>";

	private readonly HttpListener _listener = new HttpListener();
	private volatile string _page;

	public readonly bool RefusedShown, RefusedAvailable, RefusedValid;
	public readonly string ServerHost;

	public AdsFixture()
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		_listener.Start();
		Task.Run(Serve);
		string host = WWW.HostSetting;
		WWW.HostSetting = ServerHost = "127.0.0.1:" + port;
		try
		{
			TestGame.Start("Menu", 0.1f);
			Assert.False(AdsManager.IsConfigAvailable, "the ads session was started before AdsTests");
			_page = Refused;
			RefusedShown = AdsManager.ShowBannerAd();
			Host.Run(0.1f);
			RefusedAvailable = AdsManager.IsConfigAvailable;
			RefusedValid = AdsManager.IsConfigValid;
			_page = Served;
			AdsManager.ShowBannerAd();
			Host.Run(0.1f);
		}
		finally
		{
			WWW.HostSetting = host;
		}
	}

	private void Serve()
	{
		try
		{
			while (true)
			{
				HttpListenerContext context = _listener.GetContext();
				byte[] body = Encoding.UTF8.GetBytes(_page);
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}
		catch (Exception)
		{
			// The listener was closed.
		}
	}

	public void Dispose()
	{
		_listener.Close();
	}
}

/// <summary>The ads rules: the configuration's parse, the fullscreen choice at Pause, banner placement and hiding.</summary>
public class AdsTests : IClassFixture<AdsFixture>
{
	private readonly AdsFixture _ads;

	public AdsTests(AdsFixture ads)
	{
		_ads = ads;
		Host.Exceptions.Clear();
	}

	[Fact]
	public void AServiceWithoutADashRefusesTheWholeConfigurationAndTheNextShowRequestDownloadsAgain()
	{
		Assert.False(_ads.RefusedShown);
		Assert.False(_ads.RefusedAvailable);
		Assert.False(_ads.RefusedValid);
		Assert.True(AdsManager.IsConfigAvailable);
		Assert.True(AdsManager.IsConfigValid);
	}

	[Fact]
	public void TheConfigurationGivesServicesWeightSlicesAndLocations()
	{
		// The refused configuration's banner service counted no weight into this parse's totals.
		Assert.Equal(101, AdsManager.AdTotalWeights[AdsTypes.Banner]);
		Assert.Equal(71 + 1, AdsManager.AdTotalWeights[AdsTypes.Full]);

		AdConfig banner = AdsManager.GetConfigByLocation(LocationType.None);
		Assert.Equal(AdProvider.Millenial, banner.AdNetworkName);
		Assert.Equal(new[] { 100, 0, 100 }, new[] { banner.Weight, banner.Start, banner.End });
		Assert.Equal(new[] { LocationType.None, LocationType.Pause, LocationType.Replay }, banner.Locations.Select(l => l.LocationType));
		Location none = banner.Locations[0];
		Assert.True(none.Enabled);
		Assert.Equal(new[] { 10, 5, 30 }, new[] { none.X, none.Y, none.RefreshFrequency });
		Assert.Equal(AdBannerType.TabletsIABBanner468x60, none.BannerType);
		Assert.Equal(AdPivot.BottomLeft, none.AdPivot);
		Assert.Equal(Parent.Hotbar, none.Parent);
		Assert.False(banner.Locations[1].Enabled);
		Assert.Equal(120, banner.Locations[2].RefreshFrequency);
		Assert.Null(AdsManager.GetConfigByLocation(LocationType.Pause));

		AdConfig full = AdsManager.GetConfigByLocation(LocationType.Pause, AdsTypes.Full);
		Assert.Equal(new[] { 70, 0, 70 }, new[] { full.Weight, full.Start, full.End });
		Assert.Null(AdsManager.GetConfigByLocation(LocationType.Replay, AdsTypes.Full));
		Assert.Equal(30, AdsManager.ReloadOnFailTimeout);

		MmediaAdAgent agent = GameObject.Find("MmediaAdAgent").GetComponent<MmediaAdAgent>();
		Assert.Equal("BANNER_ID", agent.bannerApIdAndroid);
		Assert.Equal("FULL_ID", agent.interstitialApIdAndroid);
	}

	[Fact]
	public void AtPauseTheWeightedReadyNetworkShowsElseTheBackupOrderForThatLocation()
	{
		int displayed = 0, dismissed = 0, completed = 0;
		Action onDisplayed = () => displayed++, onDismissed = () => dismissed++, onCompleted = () => completed++;
		AdsManager.FullscreenAdDisplayed += onDisplayed;
		AdsManager.FullscreenAdDismissed += onDismissed;
		AdsManager.RewardedAdCompleted += onCompleted;
		try
		{
			Host.Run(0.1f);
			var output = new StringWriter();
			Host.Output = output;

			// At Replay the weighted draw may pick Millennial, ready but disabled there, and Unity Ads is not placed there.
			AdsManager.ShowFullscreenAd(LocationType.Replay);
			Assert.DoesNotContain("[ad] ", output.ToString());

			// Millennial (weight 70 of 72) is ready; the one draw in no slice falls back to it too, first in the order.
			AdsManager.ShowFullscreenAd(LocationType.Pause);
			Assert.Contains("[ad] interstitial shown", output.ToString());
			Assert.DoesNotContain("[ad] video shown", output.ToString());
			Assert.True(AdsManager.IsDisplayingFullscreenAds);

			// Millennial now reloads: at MainMenu the backup finds Unity Ads disabled and Millennial not placed there.
			AdsManager.ShowFullscreenAd(LocationType.MainMenu);
			Assert.DoesNotContain("[ad] video shown", output.ToString());

			// At Pause the backup order goes on to Unity Ads (enabled by default).
			AdsManager.ShowFullscreenAd(LocationType.Pause);
			Assert.Contains("[ad] video shown (video)", output.ToString());
			Assert.Equal(2, displayed);

			Host.Run(2.5f);
			Assert.Equal(2, dismissed);
			Assert.False(AdsManager.IsDisplayingFullscreenAds);

			// A rewarded video watched to its end is reported as completed, for the reward.
			AdsManager.ShowRewardedAd();
			Host.Run(2.5f);
			Assert.Equal(new[] { 3, 1 }, new[] { dismissed, completed });
		}
		finally
		{
			AdsManager.FullscreenAdDisplayed -= onDisplayed;
			AdsManager.FullscreenAdDismissed -= onDismissed;
			AdsManager.RewardedAdCompleted -= onCompleted;
		}
		TestGame.NoExceptions();
	}

	[Fact]
	public void BannersArePlacedByPivotAndOffsetsAndHidden()
	{
		var shown = new List<KeyValuePair<AdPivot, Vector2>>();
		int hidden = 0;
		Action<AdPivot, Vector2> onShown = (pivot, pos) => shown.Add(new KeyValuePair<AdPivot, Vector2>(pivot, pos));
		Action onHidden = () => hidden++;
		AdsManager.BannerAdDisplayed += onShown;
		AdsManager.BannerAdHide += onHidden;
		try
		{
			Assert.False(AdsManager.ShowBannerAd(LocationType.Pause));

			// None: 10% and 5% of 1024x768 from the bottom left corner.
			Assert.True(AdsManager.ShowBannerAd(LocationType.None));
			Host.Run(0.1f);
			Vector2i size = AdsManager.GetBannerSizeInPx(AdBannerType.TabletsIABBanner468x60);
			Assert.Equal(AdPivot.BottomLeft, shown.Last().Key);
			Assert.Equal(new Vector2(size.X + 102, size.Z + 38), shown.Last().Value);

			// Replay: the default size, 2% from the top right corner.
			Assert.True(AdsManager.ShowBannerAd(LocationType.Replay));
			Host.Run(0.1f);
			size = AdsManager.GetBannerSizeInPx(AdBannerType.UniversalBanner320X50);
			Assert.Equal(AdPivot.TopRight, shown.Last().Key);
			Assert.Equal(new Vector2(1024 - size.X - 20, 768), shown.Last().Value);

			AdsManager.HideAllBannerAds();
			Assert.Equal(1, hidden);
			AdsManager.HideAllBannerAds();
			Assert.Equal(1, hidden);

			// At 240 dpi (a display scale of 1.5) a banner is one and a half times its nominal size.
			Screen.dpi = 240f;
			size = AdsManager.GetBannerSizeInPx(AdBannerType.UniversalBanner320X50);
			Assert.Equal(new[] { 480, 75 }, new[] { size.X, size.Z });
		}
		finally
		{
			Screen.dpi = 160f;
			AdsManager.BannerAdDisplayed -= onShown;
			AdsManager.BannerAdHide -= onHidden;
		}
		TestGame.NoExceptions();
	}

	[Fact]
	public void AnEndedSessionStartsAgainAtTheNextShowRequest()
	{
		AdsManager.EndSession();
		Host.Run(0.1f);
		string host = WWW.HostSetting;
		WWW.HostSetting = _ads.ServerHost;
		try
		{
			Assert.False(AdsManager.ShowBannerAd(LocationType.None));
			Host.Run(0.1f);
		}
		finally
		{
			WWW.HostSetting = host;
		}
		Assert.True(AdsManager.ShowBannerAd(LocationType.None));
		Host.Run(0.1f);
		Assert.Equal(101, AdsManager.AdTotalWeights[AdsTypes.Banner]);
		TestGame.NoExceptions();
	}
}
