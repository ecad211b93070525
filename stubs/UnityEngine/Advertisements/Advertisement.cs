// Stand-in for Unity Ads (UnityEngine.Advertisements), an ad service: no ad is fetched; after Initialize every placement is
// ready, and Show prints the ad and answers Finished through the result callback a short while later (real time).
using System;

namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		private const float AdSeconds = 2f;
		private static bool _initialized;

		public static bool isSupported
		{
			get { return true; }
		}

		public static void Initialize(string gameId, bool testMode)
		{
			_initialized = true;
		}

		public static bool IsReady(string placement)
		{
			return _initialized;
		}

		public static void Show(string placement, ShowOptions options)
		{
			ShowResult result = _initialized ? ShowResult.Finished : ShowResult.Failed;
			if (_initialized)
				Host.Print("[ad] video shown (" + placement + ")");
			PluginRunner.Later(_initialized ? AdSeconds : 0f, () =>
			{
				if (result == ShowResult.Finished)
					Host.Print("[ad] video closed (" + placement + ")");
				if (options != null && options.resultCallback != null)
					options.resultCallback(result);
			});
		}
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
		public string gamerSid { get; set; }
	}

	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}
}
