using System;
using System.Collections;
using UnityEngine;

public static class MonoBehaviourExtensions
{
	/// <summary>
	/// Runs action after the given seconds of real time, as a coroutine of behaviour. Real time
	/// keeps the delay the same at any Time.timeScale, even 0. Like every coroutine it stops if
	/// behaviour is disabled or destroyed first.
	/// </summary>
	public static void DelayedStart(this MonoBehaviour behaviour, Action action, float seconds)
	{
		behaviour.StartCoroutine(DelayedStartCoroutine(action, seconds));
	}

	private static IEnumerator DelayedStartCoroutine(Action action, float seconds)
	{
		float end = Time.realtimeSinceStartup + seconds;
		while (Time.realtimeSinceStartup < end)
			yield return null;
		action();
	}
}
