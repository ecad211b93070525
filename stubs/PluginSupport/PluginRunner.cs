// Stand-in helper for the plug-in stand-ins (not a vendor API): a hidden object that runs calls on a later frame, after a
// delay in real (unscaled) time, as the answers of outside services (billing, ads) come after the call that asked for them.
using System;
using System.Collections.Generic;
using UnityEngine;

internal sealed class PluginRunner : MonoBehaviour
{
	private sealed class Call
	{
		public int Frame;
		public float Due;
		public Action Action;
	}

	private static PluginRunner _instance;
	private readonly List<Call> _calls = new List<Call>();

	/// <summary>Runs the action on a later frame, once that many seconds of real time have passed (0: the next frame).</summary>
	internal static void Later(float seconds, Action action)
	{
		if (_instance == null)
		{
			var go = new GameObject("PluginRunner");
			DontDestroyOnLoad(go);
			_instance = go.AddComponent<PluginRunner>();
		}
		_instance._calls.Add(new Call { Frame = Time.frameCount, Due = Time.realtimeSinceStartup + seconds, Action = action });
	}

	private void Update()
	{
		foreach (Call call in _calls.ToArray())
		{
			if (call.Frame >= Time.frameCount || call.Due > Time.realtimeSinceStartup + 0.0001f)
				continue;
			_calls.Remove(call);
			call.Action();
		}
	}
}
