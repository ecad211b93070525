// Stand-in for the engine's WWW (UnityEngine): a real HTTP GET, finished when constructed. The host part of every URL is
// replaced by the RUNNER_WWW_HOST setting (default: this machine), so no run reaches outside it.
using System;
using System.Net.Http;

namespace UnityEngine
{
	public class WWW
	{
		public static string HostSetting = Environment.GetEnvironmentVariable("RUNNER_WWW_HOST") ?? "127.0.0.1:8380";

		public WWW(string url)
		{
			this.url = url;
			try
			{
				UriBuilder target = new UriBuilder(url);
				string[] hostPort = HostSetting.Split(':');
				target.Host = hostPort[0];
				target.Port = hostPort.Length > 1 ? int.Parse(hostPort[1]) : 80;
				using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) })
				{
					HttpResponseMessage response = client.GetAsync(target.Uri).Result;
					text = response.Content.ReadAsStringAsync().Result;
					if (!response.IsSuccessStatusCode)
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				error = (e.InnerException ?? e).Message;
				text = "";
			}
		}

		public string url { get; private set; }
		public bool isDone { get { return true; } }
		public string error { get; private set; }
		public string text { get; private set; }
	}
}
