// Stand-in for the Flurry analytics agent, an analytics service: nothing is sent; the session and each event are printed.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FlurryAgent
{
	private static readonly FlurryAgent _instance = new FlurryAgent();

	public static FlurryAgent Instance
	{
		get { return _instance; }
	}

	public void onStartSession(string apiKey)
	{
		Host.Print("[analytics] session started");
	}

	public void logEvent(string eventName)
	{
		Host.Print("[analytics] event " + eventName);
	}

	public void logEvent(string eventName, Dictionary<string, string> parameters)
	{
		Host.Print("[analytics] event " + eventName + " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}");
	}

	public void onEndSession()
	{
		Host.Print("[analytics] session ended");
	}
}
